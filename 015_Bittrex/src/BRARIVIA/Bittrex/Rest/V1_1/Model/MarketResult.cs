/*
 * Describes one market as a JSON object read by Newtonsoft.Json, pairing a traded currency with
 * its base currency in short and long forms, plus a minimum trade size. Keys match property names
 * through nameof, so a rename changes the key expected in the JSON. Nulls are skipped, which
 * leaves defaults in place.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class MarketResult
    {
        [JsonProperty(PropertyName = nameof (MarketCurrency), NullValueHandling = NullValueHandling.Ignore)]
        public string MarketCurrency { get; set; }

        [JsonProperty(PropertyName = nameof (BaseCurrency), NullValueHandling = NullValueHandling.Ignore)]
        public string BaseCurrency { get; set; }

        [JsonProperty(PropertyName = nameof (MarketCurrencyLong), NullValueHandling = NullValueHandling.Ignore)]
        public string MarketCurrencyLong { get; set; }

        [JsonProperty(PropertyName = nameof (BaseCurrencyLong), NullValueHandling = NullValueHandling.Ignore)]
        public string BaseCurrencyLong { get; set; }

        [JsonProperty(PropertyName = nameof (MinTradeSize), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal MinTradeSize { get; set; }

        [JsonProperty(PropertyName = nameof (MarketName), NullValueHandling = NullValueHandling.Ignore)]
        public string MarketName { get; set; }

        /// <summary>
        /// An absent or null flag leaves false, so the market reads as inactive.
        /// </summary>
        [JsonProperty(PropertyName = nameof (IsActive), NullValueHandling = NullValueHandling.Ignore)]
        public bool IsActive { get; set; }

        [JsonProperty(PropertyName = nameof (Created), NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Created { get; set; }
    }
}
