/*
 * Holds one spot order record from a websocket push, filled and written by Newtonsoft.Json with no
 * logic of its own. Each property's JsonProperty attribute names the JSON key it maps to, so a
 * property can be renamed freely, but editing an attribute string breaks that field's binding.
 * Keys absent from the payload leave strings null and numbers zero.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    public class SpotOrder
    {
        /// <summary>
        /// The Rq, Rv and Rp fields are declared as string, so they keep the JSON text as sent
        /// instead of converting it to a binary number. Parse them with the invariant culture
        /// before doing arithmetic on them.
        /// </summary>
        [JsonProperty("orderQtyRq")]
        public string OrderQtyRq { get; set; }

        [JsonProperty("cumQtyRq")]
        public string CumQtyRq { get; set; }

        [JsonProperty("cumValueRv")]
        public string CumValueRv { get; set; }

        [JsonProperty("priceRp")]
        public string PriceRp { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

        /// <summary>
        /// The explicit key is needed because activity_id has an underscore that default name
        /// matching would not pair with ActivityId. A value outside the int range makes
        /// deserialization throw.
        /// </summary>
        [JsonProperty("activity_id")]
        public int ActivityId { get; set; }

        [JsonProperty("avgPriceEp")]
        public long AvgPriceEp { get; set; }

        [JsonProperty("baseCurrency")]
        public string BaseCurrency { get; set; }

        [JsonProperty("baseQtyEv")]
        public int BaseQtyEv { get; set; }

        [JsonProperty("bizError")]
        public int BizError { get; set; }

        [JsonProperty("clOrdID")]
        public string ClOrdID { get; set; }

        /// <summary>
        /// The Ns timestamps are long because int tops out at 2,147,483,647, which is only about
        /// 2.1 seconds' worth of nanoseconds.
        /// </summary>
        [JsonProperty("createTimeNs")]
        public long CreateTimeNs { get; set; }

        [JsonProperty("cumBaseQtyEv")]
        public long CumBaseQtyEv { get; set; }

        [JsonProperty("cumFeeEv")]
        public long CumFeeEv { get; set; }

        [JsonProperty("cumQuoteQtyEv")]
        public long CumQuoteQtyEv { get; set; }

        [JsonProperty("cxlRejReason")]
        public int CxlRejReason { get; set; }

        [JsonProperty("feeCurrency")]
        public string FeeCurrency { get; set; }

        [JsonProperty("leavesBaseQtyEv")]
        public long LeavesBaseQtyEv { get; set; }

        [JsonProperty("leavesQuoteQtyEv")]
        public long LeavesQuoteQtyEv { get; set; }

        /// <summary>
        /// The two fee rate fields are decimal, so both integer and fractional JSON numbers bind
        /// without rounding.
        /// </summary>
        [JsonProperty("maker_fee_rate_er")]
        public decimal MakerFeeRate { get; set; }

        [JsonProperty("ordStatus")]
        public string OrdStatus { get; set; }

        [JsonProperty("ordType")]
        public string OrdType { get; set; }

        [JsonProperty("orderID")]
        public string OrderID { get; set; }

        [JsonProperty("pegOffsetValueEp")]
        public int PegOffsetValueEp { get; set; }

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

        [JsonProperty("stopPxEp")]
        public long StopPxEp { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("taker_fee_rate_er")]
        public decimal TakerFeeRate { get; set; }

        [JsonProperty("timeInForce")]
        public string TimeInForce { get; set; }

        [JsonProperty("tradeType")]
        public string TradeType { get; set; }

        [JsonProperty("transactTimeNs")]
        public long TransactTimeNs { get; set; }

        [JsonProperty("triggerTimeNs")]
        public long TriggerTimeNs { get; set; }

        [JsonProperty("userID")]
        public long UserID { get; set; }
    }
}
