using Newtonsoft.Json;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace BRARIVIA.Binance.Rest.Commands
{
    /// <summary>
    /// One symbol's leverage brackets as returned by the exchange.
    /// </summary>
    internal class BracketContainerData
    {
        /// <summary>
        /// Symbol
        /// </summary>
        [JsonProperty(PropertyName = "symbol")]
        public string Symbol { get; set; }
        /// <summary>
        /// List of <see cref="BracketData"/>
        /// </summary>
        [JsonProperty(PropertyName = "brackets")]
        public List<BracketData> Brackets { get; set; }
    }

    internal class BracketData
    {
        /// <summary>
        /// Bracket number
        /// </summary>
        [JsonProperty(PropertyName = "bracket")]
        public int Bracket { get; set; }
        /// <summary>
        /// Max initial leverage for this bracket
        /// </summary>
        [JsonProperty(PropertyName = "initialLeverage")]
        public decimal MaxInitialLeverage { get; set; }
        /// <summary>
        /// Max notional value for this bracket
        /// </summary>
        [JsonProperty(PropertyName = "notionalCap")]
        public decimal NotionalCap { get; set; }
        /// <summary>
        /// Min notional value for this bracket
        /// </summary>
        [JsonProperty(PropertyName = "notionalFloor")]
        public decimal NotionalFloor { get; set; }
        /// <summary>
        /// Maintenance margin ratio for this bracket
        /// </summary>
        [JsonProperty(PropertyName = "maintMarginRatio")]
        public decimal MaintenanceMarginRatio { get; set; }
        /// <summary>
        /// Auxiliary number for quick calculation
        /// </summary>
        [JsonProperty(PropertyName = "cum")]
        public decimal Cum { get; set; }
    }
}
