/*
 * Carries one position record taken from a websocket push and filled by Newtonsoft.Json. Each
 * JsonProperty attribute binds a camelCase wire key to its PascalCase property, so a property can
 * be renamed in C#, but the attribute string must match the incoming key exactly. A mistyped
 * attribute string leaves its property at the default (0 or null) without error.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Public setters and no declared constructor let Json.NET build the object through the
    /// implicit parameterless constructor and assign each matched key; JSON keys with no matching
    /// property are ignored under default settings.
    /// </summary>
    public class ContractPosition
    {
        /// <summary>
        /// Non-nullable long: a JSON null for this or any other numeric property in the class makes
        /// Json.NET throw instead of storing 0.
        /// </summary>
        [JsonProperty("accountID")]
        public long AccountID { get; set; }

        [JsonProperty("assignedPosBalanceEv")]
        public long AssignedPosBalanceEv { get; set; }

        [JsonProperty("avgEntryPriceEp")]
        public long AvgEntryPriceEp { get; set; }

        [JsonProperty("bankruptCommEv")]
        public long BankruptCommEv { get; set; }

        /// <summary>
        /// Declared decimal, while AvgEntryPriceEp, LiquidationPriceEp and MarkPriceEp are long, so
        /// code combining these prices mixes the two types.
        /// </summary>
        [JsonProperty("bankruptPriceEp")]
        public decimal BankruptPriceEp { get; set; }

        /// <summary>
        /// Every quantity field in the class is decimal, which keeps base-10 fractions exact.
        /// </summary>
        [JsonProperty("buyLeavesQty")]
        public decimal BuyLeavesQty { get; set; }

        [JsonProperty("buyLeavesValueEv")]
        public decimal BuyLeavesValueEv { get; set; }

        [JsonProperty("buyValueToCostEr")]
        public long BuyValueToCostEr { get; set; }

        [JsonProperty("createdAtNs")]
        public long CreatedAtNs { get; set; }

        [JsonProperty("crossSharedBalanceEv")]
        public long CrossSharedBalanceEv { get; set; }

        [JsonProperty("cumClosedPnlEv")]
        public long CumClosedPnlEv { get; set; }

        [JsonProperty("cumFundingFeeEv")]
        public long CumFundingFeeEv { get; set; }

        [JsonProperty("cumTransactFeeEv")]
        public long CumTransactFeeEv { get; set; }

        /// <summary>
        /// Currency, PositionStatus, Side and Symbol stay raw strings with no enum mapping, so any
        /// server value passes through unchecked.
        /// </summary>
        [JsonProperty("currency")]
        public string Currency { get; set; }

        /// <summary>
        /// DataVer and Term are int, the only int properties in the class.
        /// </summary>
        [JsonProperty("dataVer")]
        public int DataVer { get; set; }

        [JsonProperty("deleveragePercentileEr")]
        public long DeleveragePercentileEr { get; set; }

        [JsonProperty("displayLeverageEr")]
        public long DisplayLeverageEr { get; set; }

        [JsonProperty("estimatedOrdLossEv")]
        public long EstimatedOrdLossEv { get; set; }

        [JsonProperty("execSeq")]
        public long ExecSeq { get; set; }

        [JsonProperty("freeCostEv")]
        public long FreeCostEv { get; set; }

        [JsonProperty("freeQty")]
        public decimal FreeQty { get; set; }

        [JsonProperty("initMarginReqEr")]
        public long InitMarginReqEr { get; set; }

        [JsonProperty("lastFundingTime")]
        public long LastFundingTime { get; set; }

        [JsonProperty("lastTermEndTime")]
        public long LastTermEndTime { get; set; }

        [JsonProperty("leverageEr")]
        public long LeverageEr { get; set; }

        [JsonProperty("liquidationPriceEp")]
        public long LiquidationPriceEp { get; set; }

        [JsonProperty("maintMarginReqEr")]
        public long MaintMarginReqEr { get; set; }

        /// <summary>
        /// Both fee-rate fields are decimal, while the other Er fields are long.
        /// </summary>
        [JsonProperty("makerFeeRateEr")]
        public decimal MakerFeeRateEr { get; set; }

        [JsonProperty("markPriceEp")]
        public long MarkPriceEp { get; set; }

        [JsonProperty("orderCostEv")]
        public long OrderCostEv { get; set; }

        [JsonProperty("posCostEv")]
        public long PosCostEv { get; set; }

        [JsonProperty("positionMarginEv")]
        public long PositionMarginEv { get; set; }

        [JsonProperty("positionStatus")]
        public string PositionStatus { get; set; }

        [JsonProperty("riskLimitEv")]
        public long RiskLimitEv { get; set; }

        [JsonProperty("sellLeavesQty")]
        public decimal SellLeavesQty { get; set; }

        /// <summary>
        /// Long here, but decimal for BuyLeavesValueEv, so the buy and sell sides have different
        /// numeric types.
        /// </summary>
        [JsonProperty("sellLeavesValueEv")]
        public long SellLeavesValueEv { get; set; }

        [JsonProperty("sellValueToCostEr")]
        public long SellValueToCostEr { get; set; }

        [JsonProperty("side")]
        public string Side { get; set; }

        [JsonProperty("size")]
        public decimal Size { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("takerFeeRateEr")]
        public decimal TakerFeeRateEr { get; set; }

        [JsonProperty("term")]
        public int Term { get; set; }

        [JsonProperty("transactTimeNs")]
        public long TransactTimeNs { get; set; }

        [JsonProperty("unrealisedPnlEv")]
        public long UnrealisedPnlEv { get; set; }

        [JsonProperty("curTermRealisedPnlEv")]
        public long CurTermRealisedPnlEv { get; set; }

        [JsonProperty("updatedAtNs")]
        public long UpdatedAtNs { get; set; }

        [JsonProperty("usedBalanceEv")]
        public long UsedBalanceEv { get; set; }

        [JsonProperty("userID")]
        public long UserID { get; set; }

        [JsonProperty("valueEv")]
        public long ValueEv { get; set; }
    }
}
