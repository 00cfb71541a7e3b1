/*
 * Maps one margin coin's account figures from a REST JSON body onto typed properties, using the
 * exact JSON names given in JsonProperty. BitgetAccountResponse carries one of these as its data.
 * ToMarginBlock reads only the coin and the locked, available, equity and fixed max-available
 * values.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class AccountInstrument
    {

        [JsonProperty("marginCoin")]
        public string MarginCoin { get; set; }

        [JsonProperty("locked")]
        public decimal Locked { get; set; }

        [JsonProperty("available")]
        public decimal Available { get; set; }

        [JsonProperty("crossMaxAvailable")]
        public decimal CrossMaxAvailable { get; set; }

        /// <summary>
        /// ToMarginBlock reports this value as MaxOpenPosAvailable; CrossMaxAvailable above is not
        /// read there.
        /// </summary>
        [JsonProperty("fixedMaxAvailable")]
        public decimal FixedMaxAvailable { get; set; }

        [JsonProperty("maxTransferOut")]
        public decimal MaxTransferOut { get; set; }

        [JsonProperty("equity")]
        public decimal Equity { get; set; }

        [JsonProperty("usdtEquity")]
        public decimal UsdtEquity { get; set; }

        [JsonProperty("btcEquity")]
        public decimal BtcEquity { get; set; }

        [JsonProperty("crossRiskRate")]
        public decimal CrossRiskRate { get; set; }

        [JsonProperty("crossMarginLeverage")]
        public int CrossMarginLeverage { get; set; }

        [JsonProperty("fixedLongLeverage")]
        public int FixedLongLeverage { get; set; }

        [JsonProperty("fixedShortLeverage")]
        public int FixedShortLeverage { get; set; }

        [JsonProperty("marginMode")]
        public string MarginMode { get; set; }

        [JsonProperty("holdMode")]
        public string HoldMode { get; set; }
    }
}
