/*
 * Holds one contract order push, filled by Newtonsoft.Json, which matches each JSON field to the
 * property with that JsonProperty name. Three read-only aliases give OrdStatus, OrderQty and
 * Action under other names; they carry no attribute and are never set from JSON.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes;

/// <summary>
/// Nullable properties stay null when a field is missing or null. Non-nullable ones keep their zero
/// default when the field is missing, and a JSON null for one of them makes Newtonsoft.Json throw.
/// </summary>
public class ContractOrder
{
    /// <summary>
    /// Nullable long, so a push without a cumulative fee reads as null, while a missing ExecFeeEv
    /// reads as 0.
    /// </summary>
    [JsonProperty("cumFeeEv")]
    public long? CumFeeEv { get; set; }

    [JsonProperty("price")]
    public decimal? Price { get; set; }

    [JsonProperty("priceRp")]
    public decimal? PriceRp { get; set; }

    [JsonProperty("avgTransactPriceEp")]
    public decimal? AvgTransactPriceEp { get; set; }

    /// <summary>The order's status (<see cref="OrdStatus"/>).</summary>
    public string OrderStatus => OrdStatus;

    /// <summary>The order's quantity (<see cref="OrderQty"/>).</summary>
    public decimal? Qty => OrderQty;

    /// <summary>What was done to the order (<see cref="Action"/>).</summary>
    public string ActionDescription => Action;

    [JsonProperty("accountID")]
    public long AccountId { get; set; }

    /// <summary>
    /// ActionDescription returns this value on each call, so setting Action changes both.
    /// </summary>
    [JsonProperty("action")]
    public string Action { get; set; }

    [JsonProperty("actionBy")]
    public string ActionBy { get; set; }

    /// <summary>
    /// Non-nullable, so a push lacking this field reads as 0, whereas a missing TransactTimeNs
    /// reads as null.
    /// </summary>
    [JsonProperty("actionTimeNs")]
    public long ActionTimeNs { get; set; }

    [JsonProperty("addedSeq")]
    public int AddedSeq { get; set; }

    [JsonProperty("bonusChangedAmountEv")]
    public int BonusChangedAmountEv { get; set; }

    [JsonProperty("clOrdID")]
    public string ClOrdID { get; set; }

    [JsonProperty("closedPnlEv")]
    public decimal ClosedPnlEv { get; set; }

    [JsonProperty("closedSize")]
    public decimal ClosedSize { get; set; }

    [JsonProperty("code")]
    public int Code { get; set; }

    [JsonProperty("cumQty")]
    public decimal CumQty { get; set; }

    [JsonProperty("cumValueEv")]
    public decimal CumValueEv { get; set; }

    [JsonProperty("curAccBalanceEv")]
    public decimal CurAccBalanceEv { get; set; }

    [JsonProperty("curAssignedPosBalanceEv")]
    public decimal CurAssignedPosBalanceEv { get; set; }

    [JsonProperty("curBonusBalanceEv")]
    public decimal CurBonusBalanceEv { get; set; }

    [JsonProperty("curLeverageEr")]
    public decimal CurLeverageEr { get; set; }

    [JsonProperty("curPosSide")]
    public string CurPosSide { get; set; }

    [JsonProperty("curPosSize")]
    public decimal CurPosSize { get; set; }

    [JsonProperty("curPosTerm")]
    public int CurPosTerm { get; set; }

    [JsonProperty("curPosValueEv")]
    public decimal CurPosValueEv { get; set; }

    [JsonProperty("curRiskLimitEv")]
    public long CurRiskLimitEv { get; set; }

    [JsonProperty("currency")]
    public string Currency { get; set; }

    [JsonProperty("cxlRejReason")]
    public int CxlRejReason { get; set; }

    [JsonProperty("displayQty")]
    public decimal DisplayQty { get; set; }

    /// <summary>
    /// Int, unlike ExecValueEv and LeavesValueEv, so a fee outside the int range makes
    /// deserialization throw.
    /// </summary>
    [JsonProperty("execFeeEv")]
    public int ExecFeeEv { get; set; }

    [JsonProperty("execID")]
    public string ExecID { get; set; }

    /// <summary>
    /// Int, like StopLossEp and TakeProfitEp, while PriceEp is decimal and StopPxEp is long, so a
    /// value past the int range here makes deserialization throw.
    /// </summary>
    [JsonProperty("execPriceEp")]
    public int ExecPriceEp { get; set; }

    [JsonProperty("execQty")]
    public decimal ExecQty { get; set; }

    [JsonProperty("execSeq")]
    public int ExecSeq { get; set; }

    [JsonProperty("execStatus")]
    public string ExecStatus { get; set; }

    [JsonProperty("execValueEv")]
    public long ExecValueEv { get; set; }

    [JsonProperty("feeRateEr")]
    public int FeeRateEr { get; set; }

    /// <summary>
    /// Nullable, while CumQty, ExecQty and OrderQty are not, so this is the only quantity whose
    /// absence can be told from zero.
    /// </summary>
    [JsonProperty("leavesQty")]
    public decimal? LeavesQty { get; set; }

    [JsonProperty("leavesValueEv")]
    public long LeavesValueEv { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    /// <summary>
    /// OrderStatus reads this property on every call, so the two never differ.
    /// </summary>
    [JsonProperty("ordStatus")]
    public string OrdStatus { get; set; }

    [JsonProperty("ordType")]
    public string OrdType { get; set; }

    [JsonProperty("orderID")]
    public string OrderID { get; set; }

    /// <summary>
    /// Qty wraps this value as decimal?, so Qty is never null: for a push without orderQty it is 0.
    /// </summary>
    [JsonProperty("orderQty")]
    public decimal OrderQty { get; set; }

    [JsonProperty("pegOffsetValueEp")]
    public decimal PegOffsetValueEp { get; set; }

    [JsonProperty("priceEp")]
    public decimal PriceEp { get; set; }

    [JsonProperty("relatedPosTerm")]
    public int RelatedPosTerm { get; set; }

    [JsonProperty("relatedReqNum")]
    public int RelatedReqNum { get; set; }

    [JsonProperty("side")]
    public string Side { get; set; }

    [JsonProperty("stopLossEp")]
    public int StopLossEp { get; set; }

    /// <summary>
    /// StopPxEp is nullable but StopPxRp is not, so a missing stopPxRp reads as 0 and looks the
    /// same as a real zero.
    /// </summary>
    [JsonProperty("stopPxEp")]
    public long? StopPxEp { get; set; }

    [JsonProperty("stopPxRp")]
    public long StopPxRp { get; set; }

    [JsonProperty("symbol")]
    public string Symbol { get; set; }

    [JsonProperty("takeProfitEp")]
    public int TakeProfitEp { get; set; }

    [JsonProperty("timeInForce")]
    public string TimeInForce { get; set; }

    [JsonProperty("transactTimeNs")]
    public long? TransactTimeNs { get; set; }

    /// <summary>
    /// Int while AccountId is long, so a user ID past the int range makes deserialization throw.
    /// </summary>
    [JsonProperty("userID")]
    public int UserID { get; set; }

    [JsonProperty("lastLiquidityInd")]
    public string LastLiquidityInd { get; set; }

    [JsonProperty("tradeType")]
    public string TradeType { get; set; }
}
