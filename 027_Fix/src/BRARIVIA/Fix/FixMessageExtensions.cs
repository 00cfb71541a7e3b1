/*
 * Extension methods that turn the QuickFIX/n messages the connector exchanges into its own order,
 * trade, market data, security and position values, and fill outgoing order fields from an Order.
 * Reads go through small helpers that treat an absent tag as 0, null or a fallback instead of
 * failing, so missing data turns into defaults and not exceptions. Order identifiers are parsed
 * from their text into longs, and any id that isn't a number becomes 0. The only shared state is
 * the MonthCodes constant, used both to build a futures symbol from a maturity and to give a
 * security's expiration code, so both produce the same letters.
 */
using System.Globalization;
using OBVENO.DataFeedsCore;
using QuickFix;
using QuickFix.Fields;
using QuickFix.FIX44;

namespace BRARIVIA.Fix
{
    /// <summary>
    /// Reads the FIX 4.4 messages FixConnector receives and fills the ones it sends. Prices go out
    /// divided by the security's PriceMultiplier, as they come in multiplied by it.
    /// </summary>
    internal static class FixMessageExtensions
    {
        /// <summary>
        /// One letter per calendar month, read at index month minus 1: month 1 gives 'F' and month
        /// 12 gives 'Z'.
        /// </summary>
        private const string MonthCodes = "FGHJKMNQUVXZ";

        #region Fields by tag

        /// <summary>
        /// Checks IsSetField first, so an absent tag gives null instead of a failed read.
        /// </summary>
        private static string StringOrNull(this FieldMap map, int tag) => map.IsSetField(tag) ? map.GetString(tag) : null;

        /// <summary>
        /// An absent tag reads as 0, so a caller can't tell a missing price or quantity from a zero
        /// one.
        /// </summary>
        private static decimal DecimalOrZero(this FieldMap map, int tag) => map.IsSetField(tag) ? map.GetDecimal(tag) : decimal.Zero;

        /// <summary>
        /// Null, empty, non-numeric or out-of-range text gives 0; for example "123" gives 123 and
        /// "A-1" gives 0.
        /// </summary>
        private static long ToNumber(string value) => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : 0;

        #endregion

        #region Orders out

        /// <summary>
        /// Example: price 150.25 with PriceMultiplier 100 goes out as 1.5025; a PriceMultiplier of
        /// 0 throws DivideByZeroException.
        /// </summary>
        public static decimal GetNormalizedPrice(this Order order) => order.Price / order.Security.PriceMultiplier;

        public static decimal GetNormalizedTriggerPrice(this Order order) => order.TriggerPrice / order.Security.PriceMultiplier;

        /// <summary>
        /// Every direction other than Buy goes out as SELL.
        /// </summary>
        public static char ToFixSide(this Order order) => order.Direction == OrderDirections.Buy ? Side.BUY : Side.SELL;

        /// <summary>
        /// Only these four types map; any other type throws here, before the order is built.
        /// </summary>
        public static char ToFixOrderType(this Order order) => order.Type switch
        {
            OrderTypes.Market => OrdType.MARKET,
            OrderTypes.Limit => OrdType.LIMIT,
            OrderTypes.Stop => OrdType.STOP,
            OrderTypes.StopLimit => OrdType.STOP_LIMIT,
            _ => throw new ArgumentOutOfRangeException(nameof(order), order.Type, null),
        };

        /// <summary>
        /// An expiry date always wins and gives GOOD_TILL_DATE; without one, GTC, IOC and FOK map
        /// directly and any other TimeInForce falls back to DAY.
        /// </summary>
        public static QuickFix.Fields.TimeInForce ToTimeInForce(this Order order) => new(order.HasExpiry()
            ? QuickFix.Fields.TimeInForce.GOOD_TILL_DATE
            : order.TimeInForce switch
            {
                OBVENO.DataFeedsCore.TimeInForce.GTC => QuickFix.Fields.TimeInForce.GOOD_TILL_CANCEL,
                OBVENO.DataFeedsCore.TimeInForce.IOC => QuickFix.Fields.TimeInForce.IMMEDIATE_OR_CANCEL,
                OBVENO.DataFeedsCore.TimeInForce.FOK => QuickFix.Fields.TimeInForce.FILL_OR_KILL,
                _ => QuickFix.Fields.TimeInForce.DAY,
            });

        public static bool HasExpiry(this Order order) => order.ExpiryDate.HasValue;

        /// <summary>
        /// Only the date part is sent, as yyyyMMdd; call this only when HasExpiry is true, because
        /// Value throws on a null ExpiryDate.
        /// </summary>
        public static ExpireDate ToExpireDate(this Order order) => new(order.ExpiryDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture));

        /// <summary>
        /// ToUniversalTime treats a DateTime of Unspecified kind as local time.
        /// </summary>
        public static ExpireTime ToExpireTime(this Order order) => new(order.ExpiryDate.Value.ToUniversalTime());

        /// <summary>
        /// The portfolio's account is used first; the order's own AccountID is used when there is
        /// no portfolio or the portfolio's account is null.
        /// </summary>
        public static string GetOrderAccountId(this Order order) => order.Portfolio?.AccountID ?? order.AccountID;

        /// <summary>
        /// QUIK takes a stop as a stop-limit: its price is the trigger price moved by the safe
        /// spread (in percents of the trigger price, or in ticks) to the side that fills it.
        /// </summary>
        public static void ApplyOrderPriceRules(this Order order, SafeSpreadValueTypes spreadType, int spread)
        {
            // A stop-limit keeps the price it already has; only a plain stop gets a derived price.
            if (order.Type != OrderTypes.Stop)
                return;

            // Example: a percent spread of 1 on trigger 200 gives offset 2, so a buy is priced 202
            // and a sell 198; a tick spread of 3 with tick size 0.25 gives offset 0.75.
            var offset = spreadType == SafeSpreadValueTypes.Percents
                ? order.TriggerPrice * spread / 100m
                : order.Security.TickSize * spread;

            order.Price = order.Direction == OrderDirections.Buy ? order.TriggerPrice + offset : order.TriggerPrice - offset;
        }

        #endregion

        #region Execution reports

        public static string GetInstrumentKey(this ExecutionReport message) => message.Symbol.Obj;

        /// <summary>
        /// A ClOrdID that isn't numeric gives order number 0.
        /// </summary>
        public static long GetClientOrderNumber(this ExecutionReport message) => ToNumber(message.ClOrdID.Obj);

        /// <summary>
        /// Replace and cancel reports carry the first order's id in OrigClOrdID, so that id is
        /// preferred over the new ClOrdID.
        /// </summary>
        public static long GetOrigOrClientOrderNumber(this ExecutionReport message)
            => ToNumber(message.IsSetOrigClOrdID() ? message.OrigClOrdID.Obj : message.ClOrdID.Obj);

        /// <summary>
        /// Unlike ToFixOrderType, an unrecognised FIX type gives Unknown rather than throwing.
        /// </summary>
        public static OrderTypes ToOrderTypeFromFix(this ExecutionReport message) => message.OrdType.Obj switch
        {
            OrdType.MARKET => OrderTypes.Market,
            OrdType.LIMIT => OrderTypes.Limit,
            OrdType.STOP => OrderTypes.Stop,
            OrdType.STOP_LIMIT => OrderTypes.StopLimit,
            _ => OrderTypes.Unknown,
        };

        /// <summary>
        /// Any side other than BUY reads as Sell.
        /// </summary>
        public static OrderDirections GetDirection(this ExecutionReport message) => message.Side.Obj == Side.BUY ? OrderDirections.Buy : OrderDirections.Sell;

        public static decimal GetOrderPrice(this ExecutionReport message) => message.DecimalOrZero(Tags.Price);

        public static decimal GetStopPrice(this ExecutionReport message) => message.DecimalOrZero(Tags.StopPx);

        public static decimal GetOrderQuantity(this ExecutionReport message) => message.DecimalOrZero(Tags.OrderQty);

        /// <summary>
        /// When LeavesQty is absent, the caller picks 0 or null, so it can tell "nothing left"
        /// apart from "not reported".
        /// </summary>
        public static decimal? GetLeavesQuantity(this ExecutionReport message, bool zeroWhenMissing)
            => message.IsSetLeavesQty() ? message.LeavesQty.Obj : zeroWhenMissing ? decimal.Zero : null;

        public static decimal GetLastPrice(this ExecutionReport message) => message.DecimalOrZero(Tags.LastPx);

        public static decimal GetLastQuantity(this ExecutionReport message) => message.DecimalOrZero(Tags.LastQty);

        public static DateTime? GetExpiryDate(this ExecutionReport message)
        {
            // ExpireTime wins over ExpireDate when both are present.
            if (message.IsSetExpireTime())
                return message.ExpireTime.Obj;

            // The date must be exactly yyyyMMdd; any other text throws FormatException.
            if (message.IsSetExpireDate())
                return DateTime.ParseExact(message.ExpireDate.Obj, "yyyyMMdd", CultureInfo.InvariantCulture);

            return null;
        }

        public static string GetText(this ExecutionReport message) => message.StringOrNull(Tags.Text);

        public static string GetOrderId(this ExecutionReport message) => message.OrderID.Obj;

        public static string GetExecId(this ExecutionReport message) => message.ExecID.Obj;

        /// <summary>
        /// The caller's time is used when the report has no TransactTime.
        /// </summary>
        public static DateTime GetTransactTimeOrDefault(this ExecutionReport message, DateTime time)
            => message.IsSetTransactTime() ? message.TransactTime.Obj : time;

        /// <summary>
        /// Same preference as for execution reports: the original id first, then ClOrdID, with
        /// non-numeric text giving 0.
        /// </summary>
        public static long GetOrigOrderNumber(this OrderCancelReject message)
            => ToNumber(message.IsSetOrigClOrdID() ? message.OrigClOrdID.Obj : message.ClOrdID.Obj);

        public static string GetRejectText(this OrderCancelReject message) => message.StringOrNull(Tags.Text);

        #endregion

        #region Market data

        public static string GetSnapshotInstrumentKey(this MarketDataSnapshotFullRefresh message) => message.Symbol.Obj;

        public static string GetIncrementalInstrumentKey(this MarketDataIncrementalRefresh message) => message.GetString(Tags.Symbol);

        public static string GetIncrementalEntryKey(this Group entry) => entry.GetString(Tags.Symbol);

        /// <summary>MDEntryDate with MDEntryTime, or DateTime.MinValue where the entry holds no time.</summary>
        public static DateTime GetIncrementalEntryTime(this Group entry)
        {
            if (!entry.IsSetField(Tags.MDEntryTime))
                return DateTime.MinValue;

            // The date part of MDEntryTime is dropped; only its time of day is kept.
            var time = entry.GetTimeOnly(Tags.MDEntryTime);
            // Without MDEntryDate the entry is placed on today's UTC date.
            var date = entry.IsSetField(Tags.MDEntryDate) ? entry.GetDateOnly(Tags.MDEntryDate).Date : DateTime.UtcNow.Date;
            return date + time.TimeOfDay;
        }

        public static MarketDataType GetIncrementalDataType(this Group entry) => entry.GetChar(Tags.MDEntryType) switch
        {
            MDEntryType.BID => MarketDataType.Bid,
            MDEntryType.OFFER => MarketDataType.Ask,
            MDEntryType.TRADE => MarketDataType.Trade,
            _ => MarketDataType.Unknown,
        };

        /// <summary>
        /// Entries without a position number give 0.
        /// </summary>
        public static int GetIncrementalPositionNo(this Group entry) => entry.IsSetField(Tags.MDEntryPositionNo) ? entry.GetInt(Tags.MDEntryPositionNo) : 0;

        public static decimal GetIncrementalPrice(this Group entry) => entry.DecimalOrZero(Tags.MDEntryPx);

        public static decimal GetIncrementalSize(this Group entry) => entry.DecimalOrZero(Tags.MDEntrySize);

        /// <summary>An entry is new unless its update action deletes it.</summary>
        public static bool GetIncrementalIsNew(this Group entry)
            => !entry.IsSetField(Tags.MDUpdateAction) || entry.GetChar(Tags.MDUpdateAction) != MDUpdateAction.DELETE;

        /// <summary>The open interest QUIK sends with a trade (tag 991).</summary>
        public static decimal? GetIncrementalOptionalPrice(this Group entry)
            => entry.IsSetField(OpenInterestField.Id) ? entry.GetDecimal(OpenInterestField.Id) : null;

        /// <summary>The aggressor's side, where the entry carries one (tag 54).</summary>
        public static TradeDirection GetIncrementalTradeDirection(this Group entry)
        {
            // An entry with no Side gives Between, the same direction ticks get when no aggressor
            // is known.
            if (!entry.IsSetField(Tags.Side))
                return TradeDirection.Between;

            return entry.GetChar(Tags.Side) == Side.BUY ? TradeDirection.Buy : TradeDirection.Sell;
        }

        /// <summary>
        /// A missing or non-numeric QuoteEntryID gives 0.
        /// </summary>
        public static long GetIncrementalQuoteEntryId(this Group entry) => ToNumber(entry.StringOrNull(Tags.QuoteEntryID));

        #endregion

        #region Securities

        /// <summary>
        /// Example: " esz6 " gives "ESZ6"; a null code throws.
        /// </summary>
        public static string NormalizeSymbolCode(this string code) => code.Trim().ToUpperInvariant();

        public static string GetBaseName(this SecurityFilter filter) => filter.Exchange;

        /// <summary>The number of decimals the filter's code carries after its dot ("ES.2" gives 2).</summary>
        public static int GetTypeIndex(this SecurityFilter filter)
        {
            // Uses the last dot, so "A.B.3" gives 3; no dot, a null Code or a non-numeric suffix
            // gives 0.
            var dot = filter.Code?.LastIndexOf('.') ?? -1;
            return dot >= 0 && int.TryParse(filter.Code.AsSpan(dot + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out var index) ? index : 0;
        }

        /// <summary>
        /// SecurityID is preferred over Symbol as the key.
        /// </summary>
        public static string GetDefinitionInstrumentKey(this SecurityDefinition message) => message.IsSetSecurityID() ? message.SecurityID.Obj : message.Symbol.Obj;

        /// <summary>
        /// 0 when the definition has no TotNoRelatedSym.
        /// </summary>
        public static int GetDefinitionIntValue(this SecurityDefinition message) => message.IsSetField(Tags.TotNoRelatedSym) ? message.GetInt(Tags.TotNoRelatedSym) : 0;

        /// <summary>The symbol with the month code and the year's last digit of MaturityMonthYear ("ES" and "202612" give "ESZ6").</summary>
        public static string BuildFuturesSymbol(this SecurityDefinition message)
        {
            if (!message.IsSetMaturityMonthYear())
                return message.Symbol.Obj;

            // MaturityMonthYear must have at least six characters; a longer value such as yyyyMMdd
            // still works, because only its first six are read.
            var maturity = message.MaturityMonthYear.Obj;
            // A month outside 1 to 12 makes the MonthCodes index throw.
            var month = int.Parse(maturity.Substring(4, 2), CultureInfo.InvariantCulture);
            // Example: "202612" gives month 12, so 'Z', and maturity[3] is '6', the year's last
            // digit.
            return message.Symbol.Obj + MonthCodes[month - 1] + maturity[3];
        }

        /// <summary>
        /// An absent type and an unrecognised type both end up as Unspecified.
        /// </summary>
        public static SecType GetDefinitionSecurityType(this SecurityDefinition message) => ToSecType(message.StringOrNull(Tags.SecurityType)) ?? SecType.Unspecified;

        public static decimal GetMinPriceIncrement(this SecurityDefinition message) => message.DecimalOrZero(Tags.MinPriceIncrement);

        public static decimal GetSecurityDecimalValue(this SecurityDefinition message) => message.DecimalOrZero(Tags.ContractMultiplier);

        public static int GetListIntValue(this SecurityList message) => message.IsSetTotNoRelatedSym() ? message.TotNoRelatedSym.Obj : 0;

        public static string GetGroupInstrumentKey(this SecurityList.NoRelatedSymGroup group) => group.IsSetSecurityID() ? group.SecurityID.Obj : group.Symbol.Obj;

        public static string GetSymbol(this SecurityList.NoRelatedSymGroup group) => group.Symbol.Obj;

        /// <summary>
        /// A missing exchange gives an empty string, while a missing description gives null.
        /// </summary>
        public static string GetSecurityExchange(this SecurityList.NoRelatedSymGroup group) => group.IsSetSecurityExchange() ? group.SecurityExchange.Obj : string.Empty;

        public static string GetSecurityDescription(this SecurityList.NoRelatedSymGroup group) => group.StringOrNull(Tags.SecurityDesc);

        public static SecType GetSecurityType(this SecurityList.NoRelatedSymGroup group) => ToSecType(group.StringOrNull(Tags.SecurityType)) ?? SecType.Unspecified;

        /// <summary>The type from the CFI code's first letter (E equity, F future, O option), or null for other codes.</summary>
        public static SecType? GetCfiSecType(this SecurityList.NoRelatedSymGroup group) => group.StringOrNull(Tags.CFICode)?.FirstOrDefault() switch
        {
            'E' => SecType.Stock,
            'F' => SecType.Future,
            'O' => SecType.Option,
            _ => null,
        };

        /// <summary>The month code and the year's last digit of the security's expiration ("Z6").</summary>
        public static string GetSecurityExpirationCode(this Security security)
            => MonthCodes[security.Expiration.Month - 1] + (security.Expiration.Year % 10).ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Null input gives null and any unrecognised text gives Unspecified, so a caller can tell
        /// "absent" from "unknown".
        /// </summary>
        private static SecType? ToSecType(string fixType) => fixType switch
        {
            SecurityType.FUTURE => SecType.Future,
            SecurityType.OPTION => SecType.Option,
            SecurityType.COMMON_STOCK => SecType.Stock,
            SecurityType.FOREIGN_EXCHANGE_CONTRACT => SecType.Forex,
            null => null,
            _ => SecType.Unspecified,
        };

        #endregion

        #region Positions

        /// <summary>
        /// Null when the report has no Symbol.
        /// </summary>
        public static string GetPositionInstrumentKey(this PositionReport message) => message.IsSetSymbol() ? message.Symbol.Obj : null;

        /// <summary>The T+ limit kind of the report (tag 992), or null where it carries none.</summary>
        public static TPlusLimits? GetTPlusLimit(this PositionReport message)
            => message.IsSetField(TPlusLimitField.Id) ? (TPlusLimits) message.GetInt(TPlusLimitField.Id) : null;

        /// <summary>
        /// Null when the report has no Symbol.
        /// </summary>
        public static string GetCollateralInstrumentKey(this CollateralReport message) => message.IsSetSymbol() ? message.Symbol.Obj : null;

        #endregion
    }
}
