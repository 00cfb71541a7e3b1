/*
 * Holds one spot trade execution from a websocket push, bound by Newtonsoft.Json through the
 * JsonProperty key on each property. It shares keys such as orderID, clOrdID and symbol with
 * SpotOrder, which lets an execution be matched to its order. Missing keys leave null or zero.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    public class SpotTrade
    {
        /// <summary>
        /// As in SpotOrder, the Rq, Rp and Rv fields stay strings that hold the exact JSON text.
        /// </summary>
        [JsonProperty("execBaseQtyRq")]
        public string ExecBaseQtyRq { get; set; }

        [JsonProperty("execPriceRp")]
        public string ExecPriceRp { get; set; }

        [JsonProperty("execValueRv")]
        public string ExecValueRv { get; set; }

        [JsonProperty("activity_id")]
        public int ActivityId { get; set; }
        [JsonProperty("avgPriceEp")]
        public long AvgPriceEp { get; set; }

        [JsonProperty("baseCurrency")]
        public string BaseCurrency { get; set; }

        [JsonProperty("baseQtyEv")]
        public long BaseQtyEv { get; set; }

        [JsonProperty("clOrdID")]
        public string ClOrdID { get; set; }

        [JsonProperty("execBaseQtyEv")]
        public long ExecBaseQtyEv { get; set; }

        [JsonProperty("execFeeEv")]
        public long ExecFeeEv { get; set; }

        [JsonProperty("execID")]
        public string ExecID { get; set; }

        [JsonProperty("execPriceEp")]
        public long ExecPriceEp { get; set; }

        [JsonProperty("execQuoteQtyEv")]
        public long ExecQuoteQtyEv { get; set; }

        [JsonProperty("feeCurrency")]
        public string FeeCurrency { get; set; }

        [JsonProperty("lastLiquidityInd")]
        public string LastLiquidityInd { get; set; }

        /// <summary>
        /// Here the fee rate keys bind to int, not decimal as in SpotOrder, so a JSON value outside
        /// the int range fails deserialization.
        /// </summary>
        [JsonProperty("maker_fee_rate_er")]
        public int MakerFeeRateEr { get; set; }

        [JsonProperty("ordType")]
        public string OrdType { get; set; }

        [JsonProperty("orderID")]
        public string OrderID { get; set; }

        [JsonProperty("priceEp")]
        public long PriceEp { get; set; }

        [JsonProperty("qtyType")]
        public string QtyType { get; set; }

        [JsonProperty("quoteCurrency")]
        public string QuoteCurrency { get; set; }

        [JsonProperty("quoteQtyEv")]
        public long QuoteQtyEv { get; set; }

        [JsonProperty("side")]
        public string Side { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("taker_fee_rate_er")]
        public int TakerFeeRateEr { get; set; }

        [JsonProperty("tradeType")]
        public string TradeType { get; set; }

        /// <summary>
        /// This is a long for the same reason as in SpotOrder: an int holds only about 2.1 seconds'
        /// worth of nanoseconds.
        /// </summary>
        [JsonProperty("transactTimeNs")]
        public long TransactTimeNs { get; set; }

        /// <summary>
        /// userID is an int here but a long in SpotOrder, so reading the same value into both types
        /// only works while it stays within the int range.
        /// </summary>
        [JsonProperty("userID")]
        public int UserID { get; set; }
    }
}
