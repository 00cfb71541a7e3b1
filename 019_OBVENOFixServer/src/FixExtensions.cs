/*
 * Converts between the domain's trading objects and QuickFix FIX 4.4 fields and messages, in both
 * directions. Outbound helpers turn securities, orders, depth entries and news into FIX field
 * objects, and resolve account, symbol and exchange from orders, trades and positions by falling
 * back from one source to the next. Inbound helpers read side, order type, price, trigger price,
 * quantity, expiry and subscription flags from client requests, throwing InvalidOperationException
 * when a required field is absent. The outbound switches and the Side readers throw
 * ArgumentOutOfRangeException on an unmapped value, while the order-type readers fall back to
 * TrailingStop instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OBVENO.DataFeedsCore;
using QuickFix.Fields;
using QuickFix.FIX44;
using Utils.Common;
using Side = QuickFix.Fields.Side;

namespace OBVENO.FixServer
{
    public static class FixExtensions
    {
        /// <summary>
        /// Only Spot, Futures and Stock have a FIX SecurityType code here; a security of any other
        /// type makes this throw, so it must not be called for other kinds.
        /// </summary>
        public static SecurityType ToSecurityType(this Security security)
        {
            switch (security.Type)
            {
                case SecType.Spot:
                    return new SecurityType("FXSPOT");

                case SecType.Futures:
                    return new SecurityType("FUTURE");

                case SecType.Stock:
                    return new SecurityType("CS");

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static ExecType ToExecutionType(this Order order)
        {
            // The execution type comes from the order state alone: Initialized reports NEW, Active
            // reports ORDER_STATUS, Failed reports REJECTED.
            switch (order.State)
            {
                case OrderStates.Initialized:
                    return new ExecType(ExecType.NEW);

                case OrderStates.Active:
                    return new ExecType(ExecType.ORDER_STATUS);
                
                case OrderStates.Done:
                    // A done order counts as filled only when nothing is left: Unfilled 0 gives
                    // FILL, while Unfilled 3 gives CANCELED, so a partly filled order that is done
                    // is reported as canceled.
                    return order.Unfilled == 0 ? new ExecType(ExecType.FILL) : new ExecType(ExecType.CANCELED);
                
                case OrderStates.Failed:
                    return new ExecType(ExecType.REJECTED);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static Side ToDirection(this Order order)
        {
            switch (order.Direction)
            {
                case OrderDirections.Buy:
                    return new Side(Side.BUY);
                
                case OrderDirections.Sell:
                    return new Side(Side.SELL);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static OrdType ToOrderType(this Order order)
        {
            switch (order.Type)
            {
                case OrderTypes.Market:
                    return new OrdType(OrdType.MARKET);

                case OrderTypes.Limit:
                    return new OrdType(OrdType.LIMIT);

                case OrderTypes.Stop:
                    return new OrdType(OrdType.STOP);

                case OrderTypes.StopLimit:
                    return new OrdType(OrdType.STOP_LIMIT);

                // TrailingStop goes out as PEGGED; the inbound GetOrderType readers turn any code
                // outside the four plain ones, PEGGED included, back into TrailingStop.
                case OrderTypes.TrailingStop:
                    return new OrdType(OrdType.PEGGED);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The order's own AccountID wins when it is non-blank (whitespace-only counts as blank);
        /// otherwise the portfolio's AccountID is used, and with neither an
        /// InvalidOperationException is thrown.
        /// </summary>
        public static string ToAccountId(this Order order)
        {
            if (!string.IsNullOrWhiteSpace(order.AccountID))
                return order.AccountID;

            if (order.Portfolio != null)
                return order.Portfolio.AccountID;

            throw new InvalidOperationException("ToAccountId: Account info wasn't found!");
        }

        /// <summary>
        /// The linked Security wins over the SecurityId string; from the string the part before the
        /// first '@' is taken, so "ABC@XYZ" gives "ABC", and a string without '@' comes back whole.
        /// </summary>
        public static string ToSecurityCode(this Order order)
        {
            if (order.Security != null)
                return order.Security.Code;

            if (!string.IsNullOrWhiteSpace(order.SecurityId))
                return order.SecurityId.Split('@').First();

            throw new InvalidOperationException("ToSecurityCode: Symbol info wasn't found!");
        }

        /// <summary>
        /// Same fallback as ToSecurityCode but keeps the part after the last '@': "ABC@XYZ" gives
        /// "XYZ"; without '@' the whole string is returned, equal to the code.
        /// </summary>
        public static string ToSecurityExchange(this Order order)
        {
            if (order.Security != null)
                return order.Security.Exchange;

            if (!string.IsNullOrWhiteSpace(order.SecurityId))
                return order.SecurityId.Split('@').Last();

            throw new InvalidOperationException("ToSecurityCode: Symbol info wasn't found!");
        }

        /// <summary>
        /// Trades resolve account, code and exchange by the same rules and in the same order as
        /// orders.
        /// </summary>
        public static string ToAccountId(this MyTrade trade)
        {
            if (!string.IsNullOrWhiteSpace(trade.AccountID))
                return trade.AccountID;

            if (trade.Portfolio != null)
                return trade.Portfolio.AccountID;

            throw new InvalidOperationException("ToAccountId: Account info wasn't found!");
        }

        public static string ToSecurityCode(this MyTrade trade)
        {
            if (trade.Security != null)
                return trade.Security.Code;

            if (!string.IsNullOrWhiteSpace(trade.SecurityId))
                return trade.SecurityId.Split('@').First();

            throw new InvalidOperationException("ToSecurityCode: Symbol info wasn't found!");
        }

        public static string ToSecurityExchange(this MyTrade trade)
        {
            if (trade.Security != null)
                return trade.Security.Exchange;

            if (!string.IsNullOrWhiteSpace(trade.SecurityId))
                return trade.SecurityId.Split('@').Last();

            throw new InvalidOperationException("ToSecurityCode: Symbol info wasn't found!");
        }

        /// <summary>
        /// The external id is read from the trade's parent order and converted with
        /// ToInvariantString; a trade with no order throws.
        /// </summary>
        public static string ToExtId(this MyTrade trade)
        {
            if (trade.Order == null)
                throw new InvalidOperationException("ToSecurityCode: Symbol info wasn't found!");
            
            return trade.Order.UserExtId.ToInvariantString();
        }

        /// <summary>
        /// Positions use the same account, code and exchange resolution as orders and trades.
        /// </summary>
        public static string ToAccountId(this Position position)
        {
            if (!string.IsNullOrWhiteSpace(position.AccountID))
                return position.AccountID;

            if (position.Portfolio != null)
                return position.Portfolio.AccountID;

            throw new InvalidOperationException("ToAccountId: Account info wasn't found!");
        }

        public static string ToSecurityCode(this Position position)
        {
            if (position.Security != null)
                return position.Security.Code;

            if (!string.IsNullOrWhiteSpace(position.SecurityId))
                return position.SecurityId.Split('@').First();

            throw new InvalidOperationException("ToSecurityCode: Symbol info wasn't found!");
        }

        public static string ToSecurityExchange(this Position position)
        {
            if (position.Security != null)
                return position.Security.Exchange;

            if (!string.IsNullOrWhiteSpace(position.SecurityId))
                return position.SecurityId.Split('@').Last();

            throw new InvalidOperationException("ToSecurityCode: Symbol info wasn't found!");
        }

        /// <summary>
        /// Only Bid and Offer entries convert; any other MarketDataType throws, so other entry
        /// kinds must be filtered out before calling.
        /// </summary>
        public static MDEntryType ToType(this MarketDepth depth)
        {
            switch (depth.Type)
            {
                case MarketDataType.Bid:
                    return new MDEntryType(MDEntryType.BID);

                case MarketDataType.Offer:
                    return new MDEntryType(MDEntryType.OFFER);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// News maps to Urgency 'A' and alerts to 'R'; any other news type throws.
        /// </summary>
        public static Urgency ToUrgency(this News news)
        {
            switch (news.Type)
            {
                case NewsType.News:
                    return new Urgency('A');

                case NewsType.Alert:
                    return new Urgency('R');

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A missing Side throws InvalidOperationException, while a Side other than BUY or SELL
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static OrderDirections ToDirection(this NewOrderSingle message)
        {
            if (!message.IsSetSide()) throw new InvalidOperationException("Order message doesn't have set 'Side' field");

            switch (message.Side.Obj)
            {
                case Side.BUY:
                    return OrderDirections.Buy;

                case Side.SELL:
                    return OrderDirections.Sell;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static OrderTypes GetOrderType(this NewOrderSingle message)
        {
            if (!message.IsSetOrdType()) throw new InvalidOperationException("Order message doesn't have set 'OrdType' field");

            switch (message.OrdType.Obj)
            {
                case OrdType.MARKET:
                    return OrderTypes.Market;

                case OrdType.LIMIT:
                    return OrderTypes.Limit;

                case OrdType.STOP:
                    return OrderTypes.Stop;
                
                case OrdType.STOP_LIMIT:
                    return OrderTypes.StopLimit;

                // Any OrdType outside the four listed, PEGGED included, becomes TrailingStop
                // rather than an error.
                default:
                    return OrderTypes.TrailingStop;
            }
        }

        /// <summary>
        /// An explicit Price always wins; without one, only MARKET and STOP orders are accepted and
        /// priced at 0, so a LIMIT order without Price throws.
        /// </summary>
        public static decimal GetPrice(this NewOrderSingle message)
        {
            if (message.IsSetPrice())
                return message.Price.Obj;

            if (message.IsSetOrdType())
            {
                if (message.OrdType.Obj == OrdType.MARKET || message.OrdType.Obj == OrdType.STOP)
                    return 0m;
            }

            throw new InvalidOperationException("Order message doesn't have necessary fields to retrieve the price");
        }

        /// <summary>
        /// A missing StopPx yields 0 rather than an error.
        /// </summary>
        public static decimal GetTriggerPrice(this NewOrderSingle message)
        {
            if (!message.IsSetStopPx())
                return 0m;

            return message.StopPx.Obj;
        }

        public static int GetVolume(this NewOrderSingle message)
        {
            if (!message.IsSetOrderQty())
                throw new InvalidOperationException("Order message doesn't have set 'OrderQty' field");

            // The decimal quantity is cast to int, truncating toward zero so 10.7 becomes 10; a
            // quantity beyond the int range throws OverflowException.
            return (int)message.OrderQty.Obj;
        }
        /// <summary>
        /// The OrderCancelReplaceRequest readers below apply the NewOrderSingle rules for side,
        /// order type, price, trigger price and quantity field for field.
        /// </summary>
        public static OrderDirections ToDirection(this OrderCancelReplaceRequest message)
        {
            if (!message.IsSetSide()) throw new InvalidOperationException("Order message doesn't have set 'Side' field");

            switch (message.Side.Obj)
            {
                case Side.BUY:
                    return OrderDirections.Buy;

                case Side.SELL:
                    return OrderDirections.Sell;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static OrderTypes GetOrderType(this OrderCancelReplaceRequest message)
        {
            if (!message.IsSetOrdType()) throw new InvalidOperationException("Order message doesn't have set 'OrdType' field");

            switch (message.OrdType.Obj)
            {
                case OrdType.MARKET:
                    return OrderTypes.Market;

                case OrdType.LIMIT:
                    return OrderTypes.Limit;

                case OrdType.STOP:
                    return OrderTypes.Stop;
                
                case OrdType.STOP_LIMIT:
                    return OrderTypes.StopLimit;

                default:
                    return OrderTypes.TrailingStop;
            }
        }

        /// <summary>
        /// As for new orders, a replace without Price is accepted only for MARKET or STOP, at price
        /// 0.
        /// </summary>
        public static decimal GetPrice(this OrderCancelReplaceRequest message)
        {
            if (message.IsSetPrice())
                return message.Price.Obj;

            if (message.IsSetOrdType())
            {
                if (message.OrdType.Obj == OrdType.MARKET || message.OrdType.Obj == OrdType.STOP)
                    return 0m;
            }

            throw new InvalidOperationException("Order message doesn't have necessary fields to retrieve the price");
        }

        public static decimal GetTriggerPrice(this OrderCancelReplaceRequest message)
        {
            if (!message.IsSetStopPx())
                return 0m;

            return message.StopPx.Obj;
        }

        public static int GetVolume(this OrderCancelReplaceRequest message)
        {
            if (!message.IsSetOrderQty())
                throw new InvalidOperationException("Order message doesn't have set 'OrderQty' field");

            return (int)message.OrderQty.Obj;
        }
        
        /// <summary>
        /// Cancel requests require Side and OrderQty just like new orders, with the same errors
        /// when they are missing.
        /// </summary>
        public static OrderDirections ToDirection(this OrderCancelRequest message)
        {
            if (!message.IsSetSide()) throw new InvalidOperationException("Order message doesn't have set 'Side' field");

            switch (message.Side.Obj)
            {
                case Side.BUY:
                    return OrderDirections.Buy;

                case Side.SELL:
                    return OrderDirections.Sell;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        public static int GetVolume(this OrderCancelRequest message)
        {
            if (!message.IsSetOrderQty())
                throw new InvalidOperationException("Order message doesn't have set 'OrderQty' field");

            return (int)message.OrderQty.Obj;
        }
        
        public static OrderTypes GetOrderType(this OrderCancelRequest message)
        {
            // The order type is read by tag number through IsSetField and GetChar rather than
            // through a typed OrdType property as in the other two message readers; the mapping
            // and the TrailingStop fallback are the same.
            if (!message.IsSetField(Tags.OrdType)) throw new InvalidOperationException("Order message doesn't have set 'OrdType' field");

            switch (message.GetChar(Tags.OrdType))
            {
                case OrdType.MARKET:
                    return OrderTypes.Market;

                case OrdType.LIMIT:
                    return OrderTypes.Limit;

                case OrdType.STOP:
                    return OrderTypes.Stop;
                
                case OrdType.STOP_LIMIT:
                    return OrderTypes.StopLimit;

                default:
                    return OrderTypes.TrailingStop;
            }
        }

        /// <summary>
        /// No TimeInForce, GOOD_TILL_CANCEL, GOOD_TILL_DATE without ExpireDate, and any unlisted
        /// value all give null, meaning no expiry.
        /// </summary>
        public static DateTime? GetExpiryDate(this NewOrderSingle message)
        {
            if (!message.IsSetTimeInForce()) return null;

            switch (message.TimeInForce.Obj)
            {
                case TimeInForce.GOOD_TILL_CANCEL:
                    return null;

                case TimeInForce.GOOD_TILL_DATE:
                    // ExpireDate must be in yyyyMMdd form and is parsed with the invariant
                    // culture; a malformed value makes ParseExact throw FormatException.
                    return message.IsSetExpireDate()
                        ? DateTime.ParseExact(message.ExpireDate.Obj, "yyyyMMdd", CultureInfo.InvariantCulture)
                        : (DateTime?)null;

                // Fill-or-kill becomes DateTime.MinValue, and DAY becomes today's local date at
                // midnight, taken at the moment of the call.
                case TimeInForce.FILL_OR_KILL:
                    return DateTime.MinValue;

                case TimeInForce.DAY:
                    return DateTime.Today;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Same TimeInForce rules as the NewOrderSingle overload.
        /// </summary>
        public static DateTime? GetExpiryDate(this OrderCancelReplaceRequest message)
        {
            if (!message.IsSetTimeInForce()) return null;

            switch (message.TimeInForce.Obj)
            {
                case TimeInForce.GOOD_TILL_CANCEL:
                    return null;

                case TimeInForce.GOOD_TILL_DATE:
                    return message.IsSetExpireDate()
                        ? DateTime.ParseExact(message.ExpireDate.Obj, "yyyyMMdd", CultureInfo.InvariantCulture)
                        : (DateTime?)null;

                case TimeInForce.FILL_OR_KILL:
                    return DateTime.MinValue;

                case TimeInForce.DAY:
                    return DateTime.Today;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Each call appends a new NoPositions group pairing a position type with a long quantity;
        /// nothing looks for an existing entry, so two calls with the same type give two groups.
        /// </summary>
        public static void SafeAddPosGroup(this PositionReport message, string type, decimal value)
        {
            message.AddGroup(new PositionReport.NoPositionsGroup {PosType = new PosType(type), LongQty = new LongQty(value)});
        }

        /// <summary>
        /// Appends a NoPosAmt group pairing an amount type with an amount, with the same
        /// append-only behavior.
        /// </summary>
        public static void SafeAddAmtGroup(this PositionReport message, string type, decimal value)
        {
            message.AddGroup(new PositionReport.NoPosAmtGroup {PosAmtType = new PosAmtType(type), PosAmt = new PosAmt(value) });
        }

        /// <summary>
        /// Joins each entry's Page.DisplayableInfo with ", " for logging; an empty sequence gives
        /// an empty string.
        /// </summary>
        public static string ToLogString(this IEnumerable<MarketDepth> depths)
        {
            return string.Join(", ", depths.Select(d => d.Page.DisplayableInfo));
        }

        public static SubscriptionType GetSubscriptionType(this MarketDataRequest message)
        {
            // A request without NoMDEntryTypes has count 0, so the loop is skipped and None is
            // returned.
            int count = message.IsSetNoMDEntryTypes() ? message.NoMDEntryTypes.Obj : 0;
            SubscriptionType subscriptionType = SubscriptionType.None;

            // QuickFix numbers repeating groups from 1, so the loop runs from 1 up to count
            // inclusive.
            for (int i = 1; i <= count; i++)
            {
                var group = (MarketDataRequest.NoMDEntryTypesGroup)message.GetGroup(i, Tags.NoMDEntryTypes);

                // Flags accumulate across groups: BID plus TRADE gives MarketDepth | Level1, BID
                // plus OFFER sets MarketDepth only once, and entry types not listed add nothing.
                switch (group.MDEntryType.Obj)
                {
                    case MDEntryType.BID:
                    case MDEntryType.OFFER:
                        subscriptionType |= SubscriptionType.MarketDepth;
                        break;

                    case MDEntryType.TRADE:
                        subscriptionType |= SubscriptionType.Level1;
                        break;

                    case 'J':
                        subscriptionType |= SubscriptionType.News;
                        break;
                }
            }

            return subscriptionType;
        }

        /// <summary>
        /// Null or empty names give null rather than throwing.
        /// </summary>
        public static Currencies? FromQuikCurrency(this string name)
        {
            if (name.IsNullOrEmpty()) return null;

            // These two names are matched exactly and case-sensitively, and both map to Russian.
            if (name == "SUR" || name == "RUR")
                return Currencies.Russian;

            // Other names are matched case-insensitively by Enum.TryParse, which also accepts
            // numeric strings; a name that matches nothing gives null.
            if (Enum.TryParse(name, true, out Currencies result))
                return result;

            return null;
        }
    }
}
