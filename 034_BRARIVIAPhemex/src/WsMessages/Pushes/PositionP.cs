/*
 * Declares a data class for one position record that Newtonsoft.Json fills from JSON. Each
 * property is bound to the exact key named in its JsonProperty attribute, so the C# names can
 * differ in case from the JSON keys. The class has no logic. Every member is an auto-property with
 * a public setter, so deserialization fills it and callers may change it later. Amounts, prices,
 * rates and quantities are strings, which leaves parsing them to the consumer, while ids, counters
 * and time values are long or int.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes;

/// <summary>
/// A JSON key with no matching attribute is skipped under default settings. A property whose key is
/// absent keeps its default value: null for strings and 0 for numbers.
/// </summary>
public class PositionP
{
    [JsonProperty("business")]
    public string Business { get; set; }

    /// <summary>
    /// As a long, a missing accountID reads as 0, so 0 cannot be told apart from an absent value.
    /// </summary>
    [JsonProperty("accountID")]
    public long AccountID { get; set; }

    [JsonProperty("assignedPosBalanceRv")]
    public string AssignedPosBalanceRv { get; set; }

    /// <summary>
    /// Kept as text so no precision is lost to double. If the JSON holds a number here,
    /// Newtonsoft.Json turns it into its text form.
    /// </summary>
    [JsonProperty("avgEntryPriceRp")]
    public string AvgEntryPriceRp { get; set; }

    [JsonProperty("bankruptCommRv")]
    public string BankruptCommRv { get; set; }

    [JsonProperty("bankruptPriceRp")]
    public string BankruptPriceRp { get; set; }

    [JsonProperty("buyLeavesQty")]
    public string BuyLeavesQty { get; set; }

    [JsonProperty("buyLeavesValueRv")]
    public string BuyLeavesValueRv { get; set; }

    [JsonProperty("buyValueToCostRr")]
    public string BuyValueToCostRr { get; set; }

    /// <summary>
    /// This is a long with no unit conversion applied, so the value stays exactly as sent.
    /// </summary>
    [JsonProperty("createdAtNs")]
    public long CreatedAtNs { get; set; }

    [JsonProperty("crossSharedBalanceRv")]
    public string CrossSharedBalanceRv { get; set; }

    [JsonProperty("cumClosedPnlRv")]
    public string CumClosedPnlRv { get; set; }

    [JsonProperty("cumFundingFeeRv")]
    public string CumFundingFeeRv { get; set; }

    [JsonProperty("cumTransactFeeRv")]
    public string CumTransactFeeRv { get; set; }

    [JsonProperty("curTermRealisedPnlRv")]
    public string CurTermRealisedPnlRv { get; set; }

    [JsonProperty("currency")]
    public string Currency { get; set; }

    /// <summary>
    /// If the JSON holds a fraction or a value above int.MaxValue, deserialization fails for the
    /// whole object.
    /// </summary>
    [JsonProperty("dataVer")]
    public int DataVer { get; set; }

    [JsonProperty("deleveragePercentileRr")]
    public string DeleveragePercentileRr { get; set; }

    [JsonProperty("displayLeverageRr")]
    public string DisplayLeverageRr { get; set; }

    [JsonProperty("estimatedOrdLossRv")]
    public string EstimatedOrdLossRv { get; set; }

    [JsonProperty("execSeq")]
    public long ExecSeq { get; set; }

    [JsonProperty("freeCostRv")]
    public string FreeCostRv { get; set; }

    [JsonProperty("freeQty")]
    public string FreeQty { get; set; }

    [JsonProperty("initMarginReqRr")]
    public string InitMarginReqRr { get; set; }

    [JsonProperty("lastFundingTime")]
    public long LastFundingTime { get; set; }

    [JsonProperty("lastTermEndTime")]
    public long LastTermEndTime { get; set; }

    [JsonProperty("leverageRr")]
    public string LeverageRr { get; set; }

    [JsonProperty("liquidationPriceRp")]
    public string LiquidationPriceRp { get; set; }

    [JsonProperty("maintMarginReqRr")]
    public string MaintMarginReqRr { get; set; }

    [JsonProperty("makerFeeRateRr")]
    public string MakerFeeRateRr { get; set; }

    [JsonProperty("markPriceRp")]
    public string MarkPriceRp { get; set; }

    [JsonProperty("minPosCostRv")]
    public string MinPosCostRv { get; set; }

    [JsonProperty("orderCostRv")]
    public string OrderCostRv { get; set; }

    [JsonProperty("posCostRv")]
    public string PosCostRv { get; set; }

    [JsonProperty("posMode")]
    public string PosMode { get; set; }

    /// <summary>
    /// PosSide and Side are separate strings, and nothing here checks that they agree.
    /// </summary>
    [JsonProperty("posSide")]
    public string PosSide { get; set; }

    [JsonProperty("positionMarginRv")]
    public string PositionMarginRv { get; set; }

    [JsonProperty("positionStatus")]
    public string PositionStatus { get; set; }

    [JsonProperty("riskLimitRv")]
    public string RiskLimitRv { get; set; }

    [JsonProperty("sellLeavesQty")]
    public string SellLeavesQty { get; set; }

    [JsonProperty("sellLeavesValueRv")]
    public string SellLeavesValueRv { get; set; }

    [JsonProperty("sellValueToCostRr")]
    public string SellValueToCostRr { get; set; }

    [JsonProperty("side")]
    public string Side { get; set; }

    [JsonProperty("size")]
    public string Size { get; set; }

    [JsonProperty("symbol")]
    public string Symbol { get; set; }

    [JsonProperty("takerFeeRateRr")]
    public string TakerFeeRateRr { get; set; }

    /// <summary>
    /// This is an int, with the same overflow limit as DataVer.
    /// </summary>
    [JsonProperty("term")]
    public int Term { get; set; }

    [JsonProperty("transactTimeNs")]
    public long TransactTimeNs { get; set; }

    [JsonProperty("unrealisedPnlRv")]
    public string UnrealisedPnlRv { get; set; }

    [JsonProperty("updatedAtNs")]
    public long UpdatedAtNs { get; set; }

    [JsonProperty("usedBalanceRv")]
    public string UsedBalanceRv { get; set; }

    [JsonProperty("userID")]
    public long UserID { get; set; }

    /// <summary>
    /// This is the last mapped key. Any later JSON fields need a new attribute before they are
    /// read.
    /// </summary>
    [JsonProperty("valueRv")]
    public string ValueRv { get; set; }
}
