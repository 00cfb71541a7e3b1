/*
 * Holds the chart-trader panel's chosen order-entry values as a mutable record. Prices, volumes
 * and order options stay null until chosen. The per-currency volume map and the four flag maps
 * start empty, so callers can add to them without a null check.
 */
using OBVENO.DataFeedsCore;
using System.Collections.Generic;

namespace BRARIVIA.Platform.Settings.Charting
{
    public record ChartTraderSettings
    {
        public TimeInForce? SelectedTIF { get; set; }

        public string SelectedRoute { get; set; }

        public OrderTypes? SelectedOrderType { get; set; }

        public decimal? Volume { get; set; }

        public Dictionary<string, decimal?> VolumeByCurrency { get; set; } = new();

        public string SelectedCurrency { get; set; }

        public bool IsPercentMode { get; set; }

        public decimal? PercentVolume { get; set; }

        public decimal? StopPrice { get; set; }

        public decimal? LimitPrice { get; set; }

        public TriggerPriceType? StopTriggerPriceType { get; set; }

        /// <summary>
        /// Record equality compares these dictionaries by reference, so two copies with equal
        /// contents in separate maps are unequal.
        /// </summary>
        public Dictionary<string, bool> MarketOrderFlags { get; set; } = new();

        public Dictionary<string, bool> LimitOrderFlags { get; set; } = new();

        public Dictionary<string, bool> ConditionalMarketOrderFlags { get; set; } = new();

        public Dictionary<string, bool> ConditionalLimitOrderFlags { get; set; } = new();
    }
}
