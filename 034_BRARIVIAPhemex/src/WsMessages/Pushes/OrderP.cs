/*
 * Holds one order entry from a WebSocket push and is filled in by Newtonsoft.Json, which matches
 * each JSON key to the property whose JsonProperty name equals it. The class has only settable
 * properties and no logic, so code that reads a push relies on Newtonsoft having populated it
 * first. Keys missing from the JSON leave a property at its default, null for strings and zero for
 * numbers. Under default settings, keys with no matching property are ignored.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes;

public class OrderP
{
    /// <summary>
    /// Numeric fields are non-nullable long or int, so an explicit JSON null for any of them makes
    /// Newtonsoft throw during deserialization instead of leaving zero.
    /// </summary>
    [JsonProperty("accountID")]
    public long AccountID { get; set; }
    [JsonProperty("action")]
    public string Action { get; set; }
    /// <summary>
    /// Declared long so that large integers fit. An int holds at most 2147483647, while a long
    /// reaches about 9.2e18.
    /// </summary>
    [JsonProperty("actionTimeNs")]
    public long ActionTimeNs { get; set; }
    [JsonProperty("addedSeq")]
    public int AddedSeq { get; set; }
    /// <summary>
    /// Amounts, prices and quantities are declared as strings. Newtonsoft assigns a JSON string
    /// unchanged and turns a JSON number into its text, so any caller that needs arithmetic must
    /// parse these values itself.
    /// </summary>
    [JsonProperty("apRp")]
    public string ApRp { get; set; }
    [JsonProperty("bonusChangedAmountRv")]
    public string BonusChangedAmountRv { get; set; }
    [JsonProperty("bpRp")]
    public string BpRp { get; set; }
    [JsonProperty("clOrdID")]
    public string ClOrdID { get; set; }
    /// <summary>
    /// This key is snake_case, unlike the camelCase keys around it. The attribute is the only thing
    /// that links it to this PascalCase property.
    /// </summary>
    [JsonProperty("cl_req_code")]
    public long ClReqCode { get; set; }
    [JsonProperty("closedPnlRv")]
    public string ClosedPnlRv { get; set; }
    [JsonProperty("closedSize")]
    public string ClosedSize { get; set; }
    /// <summary>
    /// Code and Message travel together in the push. Both keep their defaults, zero and null, when
    /// the JSON leaves them out.
    /// </summary>
    [JsonProperty("code")]
    public int Code { get; set; }
    [JsonProperty("cumFeeRv")]
    public string CumFeeRv { get; set; }
    [JsonProperty("cumQty")]
    public string CumQty { get; set; }
    [JsonProperty("cumValueRv")]
    public string CumValueRv { get; set; }
    [JsonProperty("curAccBalanceRv")]
    public string CurAccBalanceRv { get; set; }
    [JsonProperty("curAssignedPosBalanceRv")]
    public string CurAssignedPosBalanceRv { get; set; }
    [JsonProperty("curBonusBalanceRv")]
    public string CurBonusBalanceRv { get; set; }
    [JsonProperty("curLeverageRr")]
    public string CurLeverageRr { get; set; }
    [JsonProperty("curPosSide")]
    public string CurPosSide { get; set; }
    [JsonProperty("curPosSize")]
    public string CurPosSize { get; set; }
    [JsonProperty("curPosTerm")]
    public int CurPosTerm { get; set; }
    [JsonProperty("curPosValueRv")]
    public string CurPosValueRv { get; set; }
    [JsonProperty("curRiskLimitRv")]
    public string CurRiskLimitRv { get; set; }
    [JsonProperty("currency")]
    public string Currency { get; set; }
    [JsonProperty("cxlRejReason")]
    public int CxlRejReason { get; set; }
    [JsonProperty("displayQty")]
    public string DisplayQty { get; set; }
    [JsonProperty("execFeeRv")]
    public string ExecFeeRv { get; set; }
    [JsonProperty("execID")]
    public string ExecID { get; set; }
    [JsonProperty("execPriceRp")]
    public string ExecPriceRp { get; set; }
    [JsonProperty("execQty")]
    public string ExecQty { get; set; }
    [JsonProperty("execSeq")]
    public int ExecSeq { get; set; }
    [JsonProperty("execStatus")]
    public string ExecStatus { get; set; }
    [JsonProperty("execValueRv")]
    public string ExecValueRv { get; set; }
    [JsonProperty("feeRateRr")]
    public string FeeRateRr { get; set; }
    [JsonProperty("leavesQty")]
    public string LeavesQty { get; set; }
    [JsonProperty("leavesValueRv")]
    public string LeavesValueRv { get; set; }
    [JsonProperty("message")]
    public string Message { get; set; }
    [JsonProperty("ordStatus")]
    public string OrdStatus { get; set; }
    [JsonProperty("ordType")]
    public string OrdType { get; set; }
    [JsonProperty("orderID")]
    public string OrderID { get; set; }
    [JsonProperty("orderQty")]
    public string OrderQty { get; set; }
    [JsonProperty("pegOffsetProportionRr")]
    public string PegOffsetProportionRr { get; set; }
    [JsonProperty("pegOffsetValueRp")]
    public string PegOffsetValueRp { get; set; }
    [JsonProperty("posSide")]
    public string PosSide { get; set; }
    [JsonProperty("priceRp")]
    public string PriceRp { get; set; }
    /// <summary>
    /// Declared int. A JSON value above 2147483647 makes Newtonsoft fail with an overflow error
    /// rather than wrap around.
    /// </summary>
    [JsonProperty("relatedPosTerm")]
    public int RelatedPosTerm { get; set; }
    [JsonProperty("relatedReqNum")]
    public int RelatedReqNum { get; set; }
    [JsonProperty("side")]
    public string Side { get; set; }
    [JsonProperty("slTrigger")]
    public string SlTrigger { get; set; }
    [JsonProperty("stopLossRp")]
    public string StopLossRp { get; set; }
    [JsonProperty("stopPxRp")]
    public string StopPxRp { get; set; }
    [JsonProperty("symbol")]
    public string Symbol { get; set; }
    [JsonProperty("takeProfitRp")]
    public string TakeProfitRp { get; set; }
    [JsonProperty("timeInForce")]
    public string TimeInForce { get; set; }
    [JsonProperty("tpTrigger")]
    public string TpTrigger { get; set; }
    [JsonProperty("tradeType")]
    public string TradeType { get; set; }
    /// <summary>
    /// Declared long like ActionTimeNs, so a value such as 1700000000000000000 fits here but would
    /// overflow an int.
    /// </summary>
    [JsonProperty("transactTimeNs")]
    public long TransactTimeNs { get; set; }
    /// <summary>
    /// Declared int, not long like AccountID, so the same overflow failure applies to this field.
    /// </summary>
    [JsonProperty("userID")]
    public int UserID { get; set; }
    /// <summary>
    /// The last four keys are mapped the same way. Like every string property, they stay null when
    /// a push omits them.
    /// </summary>
    [JsonProperty("lastLiquidityInd")]
    public string LastLiquidityInd { get; set; }
    [JsonProperty("execInst")]
    public string ExecInst { get; set; }
    [JsonProperty("stopDirection")]
    public string StopDirection { get; set; }
    [JsonProperty("trigger")]
    public string Trigger { get; set; }
}
