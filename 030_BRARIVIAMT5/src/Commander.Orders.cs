/*
 * Converts orders between StockSharp messages and terminal trade requests, and reports their
 * states back. OrderCommand and GotOrders are two-stage handlers. Their first call, made through
 * MqlRequest, returns the payload for the terminal and replaces the head request's State with a
 * continuation that pops the request when the reply arrives. From builds the TradeRequest, using
 * _idMap to find the terminal order id for replace and cancel. Successful replies and fired orders
 * record new pairs in _idMap. The Fire methods build ExecutionMessages, raise NewMessage and catch
 * their own errors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ecng.Common;
using Ecng.Serialization;
using StockSharp.Algo;
using StockSharp.Algo.Server;
using StockSharp.Fix;
using StockSharp.Messages;
using StockSharp.Logging;
using StockSharp.Localization;
using BRARIVIA.MT5.Common;

namespace BRARIVIA.MT5
{
    using static BRARIVIA.MT5.Common.Utils;

    partial class Commander
    {
        const int ERR_TRADE_ORDER_NOT_FOUND = 4754;
        /// <summary>
        /// Return codes from TRADE_RETCODE_CANCEL through TRADE_RETCODE_DONE_PARTIAL count as
        /// accepted by OrderCommand.
        /// </summary>
        const int TRADE_RETCODE_CANCEL = 10007;
        const int TRADE_RETCODE_PLACED = 10008;
        const int TRADE_RETCODE_DONE = 10009;
        const int TRADE_RETCODE_DONE_PARTIAL = 10010;
        /// <summary>
        /// Slippage used when the message carries none.
        /// </summary>
        const int _maxSlippage = 1000;

        /// <summary>
        /// Shared by placement, replace, cancel, order status and MqlTransaction, which maps
        /// terminal events back to transaction ids.
        /// </summary>
        readonly IdMap _idMap = new IdMap();

        private object GotOrders(object data)
        {
            var cmd = PeekReq();
            var msg = (OrderStatusMessage)cmd.Message;

            cmd.State = arg => {
                // The continuation pops the request the first call peeked. In1 holds a single
                // order id when one order was asked for; otherwise it is not a long, and 0 means
                // all orders.
                cmd = PopReq(Commands.GetOrders);
                var ordId = cmd.In1 as long? ?? 0;
                var ords = (OrderInfo[])arg;
                Debug($"ORDs [{ords.Length}]");

                var userOrdIds = new Dictionary<OrderInfo, long>();
                foreach (var ord in ords) {
                    Debug(ord.ToString());
                    // Orders without a user id are keyed by their terminal ID, which then serves
                    // as the transaction id in FireOrder and _idMap.
                    if (ord.UserID == 0) {
                        Warn($"Order {ord.UserID} no UserID. Uses OrdID.");
                        userOrdIds.Add(ord, ord.ID);
                    }
                    else {
                            userOrdIds.Add(ord, ord.UserID);
                    }
                }

                // For a single-order query, an empty array or a zero ID means the order was not
                // found. At most that one entry is fired, and no lookup result is sent.
                if (ordId != 0) // one order asked - pass empty OrderInfo
                    if (ords.Length == 0 || ords[0].ID == 0) {
                        var errText = Errors.TextForCode(ERR_TRADE_ORDER_NOT_FOUND);
                        Warn($"ORDs: ord #{ordId} {errText}. maybe history now");
                        if (ords.Length > 0)
                            FireOrder(ords[0], userOrdIds[ords[0]], msg.TransactionId);
                        return null;
                    }

                // Each order is fired under its user id with the status request as origin, and the
                // lookup is then closed with its result message.
                foreach (var pair in userOrdIds)
                    FireOrder(pair.Key, pair.Value, msg.TransactionId);

                NewMessage?.Invoke(msg.CreateResult());
                return null;
            };

            // Returning In1 makes the query payload the requested order id, or null for all
            // orders.
            return cmd.In1;
        }

        private void FireOrder(OrderInfo ord, long transId, long origId)
        {
            try {
                // The pair is stored before the symbol check, so orders for symbols missing from
                // _secs still become matchable by MqlTransaction.
                _idMap.Set(transId, ord.ID);

                // A null symbol is replaced so the concurrent dictionary lookup does not throw on
                // a null key.
                var symKey = ord.Symbol ?? string.Empty;
                if (!_secs.TryGetValue(symKey, out var s)) {
                    return;
                }

                var m = new ExecutionMessage
                {
                    ExecutionType = ExecutionTypes.Transaction,
                    PortfolioName = _acc.FullName,
                    SecurityId = s.SecID,
                    HasOrderInfo = true,

                    OrderPrice = (decimal)ord.PriceOpen,
                    OrderVolume = (decimal)ord.VolumeOpen,
                    Balance = (decimal)ord.VolumeCurrent,
                    OrderState = ord.State.ToOrderStates(),
                    OrderType = ord.Type.ToStockSharp(),
                    Side = ord.Type.IsAnyBuy() ? Sides.Buy : Sides.Sell,
                    Comment = ord.Comment,

                    TransactionId = transId,
                    OriginalTransactionId = origId,
                    OrderId = ord.ID,
                    ServerTime = GetDateTimeOffset(ServerTime)
                };
                // A condition is attached when any of the three levels is set, and a nonzero
                // TakeProfit decides the type. For example, StopLoss 1.1 with TakeProfit 0 gives a
                // StopLoss condition with Offset 1.1, and a nonzero StopLimit becomes StopPrice.
                if (ord.StopLimit != 0 || ord.TakeProfit != 0 || ord.StopLoss != 0) m.Condition = new StockSharp.Fix.FixOrderCondition {
                    Type = ord.TakeProfit == 0 ? FixStopOrderTypes.StopLoss : FixStopOrderTypes.TakeProfit,
                    StopPrice = ord.StopLimit != 0 ? (decimal?)ord.StopLimit : (decimal?)null,
                    Offset = (decimal)(ord.TakeProfit == 0 ? ord.StopLoss : ord.TakeProfit)
                };
                Debug($"2FIX-ORD: {m}");
                NewMessage?.Invoke(m);
            }
            catch (Exception err) {
                Utils.Error(err);
            }
        }

        private object OrderCommand(object data)
        {
            var cmd = PeekReq();
            // req is captured by the continuation, which reads its Action after the reply. It is
            // filled by the switch below before the method returns.
            TradeRequest req = default;
            var omsg = (OrderMessage)cmd.Message;

            cmd.State = arg => {
                // Only the TradeResult in the reply is used; the OrderInfo item is ignored.
                cmd = PopReq(Commands.OrderCommand);
                var res = ((Tuple<TradeResult, OrderInfo>)arg).Item1;
                Debug(res.ToString());
                var retcode = res.RetCode;
                // Codes below 10007 or above 10010 fail the order. For example, 10009 passes,
                // while 10006 is reported through FireOrderError with the code's text.
                if (retcode < TRADE_RETCODE_CANCEL || retcode > TRADE_RETCODE_DONE_PARTIAL) {
                    var text = Errors.TextForCode(retcode);
                    FireOrderError(omsg.TransactionId, text);
                    return null;
                }

                // order direction command
                switch (req.Action) {
                    case TradeRequestAction.DEAL: case TradeRequestAction.PENDING:
                        return NewOrder(res);
                    case TradeRequestAction.MODIFY:
                        return UpdOrder(res);
                    case TradeRequestAction.REMOVE:
                        return DelOrder(res);
                }
                return null;
            };

            // A replace message is an OrderRegisterMessage too, so it takes the first case and
            // becomes MODIFY there.
            switch (omsg) {
                case OrderRegisterMessage order: req = From(order); break;
                case OrderCancelMessage cancel: req = From(cancel); break;
            }

            Debug(req.ToString());
            return req;

            object NewOrder(TradeResult res)
            {
                Info($"{nameof(NewOrder)}: {res}.");
                // Links the request's transaction id to the new terminal order id, so later
                // transaction events and cancels can find it.
                _idMap.Set(omsg.TransactionId, res.OrderID);
                return null;
            }

            object UpdOrder(TradeResult res)
            {
                Info($"{nameof(UpdOrder)}: {res}.");
                // MODIFY is only chosen for OrderReplaceMessage, so this cast holds.
                var msgUpd = (OrderReplaceMessage) omsg;
                // The original transaction's pair is dropped before the new transaction takes the
                // order id.
                _idMap.RemoveByFix(msgUpd.OriginalTransactionId);
                _idMap.Set(omsg.TransactionId, res.OrderID);

                // The replaced order is reported as cancelled under the original transaction id.
                var ord = new TradeTransaction { Symbol = req.Symbol, OrderID = res.OrderID, OrderState = OrderState.CANCELED };
                FireOrder2(ref ord, msgUpd.OriginalTransactionId, ServerTime);

                return null;
            }

            object DelOrder(TradeResult res)
            {
                // Removal only logs, and the id pair stays in _idMap.
                Info($"{nameof(DelOrder)}: {res}.");
                return null;
            }
        }

        TradeRequest From(OrderRegisterMessage msg, double? lots = null)
        {
            var ord = new TradeRequest {
                OrderType = msg.MqlOrderType(),
            };
            // A replace gives MODIFY, a market type gives DEAL, and anything else gives PENDING.
            ord.Action = msg is OrderReplaceMessage ? TradeRequestAction.MODIFY
                : ord.OrderType.ToStockSharp() == OrderTypes.Market ? TradeRequestAction.DEAL : TradeRequestAction.PENDING;
            Debug($"{ord.Action}: tid={msg.TransactionId} uid={msg.UserOrderId}. {msg}");
            // Pending orders always use RETURN filling, while deals and modifications use the
            // settable FillingMode.
            ord.OrderFilling = ord.Action == TradeRequestAction.PENDING? OrderFilling.RETURN: FillingMode;
            ord.Price = (double)msg.Price;
            ord.Volume = lots ?? (double)msg.Volume;
            // With no slippage on the message, 1000 is sent.
            ord.Slippage = (long)(msg.Slippage ?? _maxSlippage);
            ord.Symbol = msg.SecurityId.SecurityCode;
            // Comments longer than 31 characters are cut to their first 31.
            ord.Comment = msg.Comment; if (ord.Comment?.Length > 31) ord.Comment = ord.Comment.Substring(0, 31);

            var userOrdId = msg.TransactionId;
            // The transaction id doubles as the terminal's user order id, which GotOrders reads
            // back as UserID.
            ord.UserOrderID = userOrdId;
            {
                if (msg is OrderReplaceMessage repl) {
                    var origId = repl.OriginalTransactionId;
                    ord.UserOrderID = userOrdId;
                    // An original transaction missing from _idMap yields order id 0.
                    ord.OrderID = _idMap.TryGetMql(origId) ?? 0;
                }

                // An unknown condition type only logs a warning. The request is still sent, with
                // StopLimit already set.
                if (!SetupCondition(ref ord, msg.Condition))
                    Warn($"Order #{userOrdId}: unknown OrderCondition={msg.Condition}");

                if (msg.TillDate == null) {
                    ord.OrderTime = OrderTime.GTC;
                    ord.Expiration = null;
                } else if (msg.TillDate.Value.DateTime == DateTime.Today) {
                    ord.OrderTime = OrderTime.DAY;
                    ord.Expiration = null;
                } else {
                    ord.OrderTime = OrderTime.SPECIFIED_DAY;
                    ord.Expiration = msg.TillDate.Value.DateTime;
                }
            }
            return ord;
        }

        TradeRequest From(OrderCancelMessage msg)
        {
            var ord = new TradeRequest
            {
                Symbol = msg.SecurityId.SecurityCode,
                Action = TradeRequestAction.REMOVE,
            };
            var origId = msg.OriginalTransactionId;
            Debug($"CANCEL: tid={msg.TransactionId} otid={origId} uid={msg.UserOrderId} oid={msg.OrderId}. {msg}");
            // The original transaction id goes out as the user order id. The order id prefers the
            // message's own, then _idMap, then 0.
            ord.UserOrderID = origId;
            ord.OrderID = msg.OrderId ?? _idMap.TryGetMql(origId) ?? 0;

            return ord;
        }

        static bool SetupCondition(ref TradeRequest ord, OrderCondition val)
        {
            // A null or non-FIX condition counts as handled and leaves the request unchanged.
            if (!(val is FixOrderCondition c))
                return true;

            // A missing StopPrice or Offset becomes 0.
            ord.StopLimit = (double)c.StopPrice.GetValueOrDefault();
            switch (c.Type)
            {
                case FixStopOrderTypes.StopLoss:
                    ord.StopLoss = (double)c.Offset.GetValueOrDefault();
                    break;
                case FixStopOrderTypes.TakeProfit:
                    ord.TakeProfit = (double)c.Offset.GetValueOrDefault();
                    break;
                default:
                    return false;
            }
            return true;
        }

        private void FireTrade(ref TradeTransaction info, long origId, DateTime mqlTime)
        {
            try {
                var info1 = info;
                var symKey = info.Symbol;
                // A null symbol makes this concurrent dictionary lookup throw, and the catch below
                // logs it.
                if (!_secs.TryGetValue(symKey, out var s)) {
                    return;
                }

                // A trade carries only the originating transaction id; no order id or transaction
                // id of its own is set.
                var m = new ExecutionMessage {
                    ExecutionType = ExecutionTypes.Transaction,
                    PortfolioName = _acc.FullName,
                    SecurityId = s.SecID,
                    HasTradeInfo = true,

                    TradePrice = (decimal)info1.Price,
                    TradeVolume = (decimal)info1.Volume,
                    TradeId = info1.DealID,

                    OriginalTransactionId = origId,
                    ServerTime = GetDateTimeOffset(mqlTime)
                };
                Debug($"2FIX-TRD: {m}");
                NewMessage?.Invoke(m);
            }
            catch (Exception err) {
                Utils.Error(err);
            }
        }

        private void FireOrder2(ref TradeTransaction info, long origId, DateTime mqlTime)
        {
            try {
                var info1 = info;
                var symKey = info.Symbol;
                if (!_secs.TryGetValue(symKey, out var s)) {
                    return;
                }

                // Price, remaining volume, state and type come from the transaction event, and
                // OrderVolume is not set.
                var m = new ExecutionMessage {
                    ExecutionType = ExecutionTypes.Transaction,
                    PortfolioName = _acc.FullName,
                    SecurityId = s.SecID,
                    HasOrderInfo = true,

                    OrderPrice = (decimal)info1.Price,
                    Balance = (decimal)info1.Volume,
                    OrderState = info1.OrderState.ToOrderStates(),
                    OrderType = info1.OrderType.ToStockSharp(),
                    Side = info1.OrderType.IsAnyBuy() ? Sides.Buy : Sides.Sell,

                    OriginalTransactionId = origId,
                    OrderId = info1.OrderID,
                    ServerTime = GetDateTimeOffset(mqlTime)
                };
                // Applies the same condition rule as FireOrder, fed from the transaction's
                // trigger, take-profit and stop-limit prices.
                if (info1.PriceTrigger != 0|| info1.PriceTakeProfit != 0|| info1.PriceStopLimit != 0) m.Condition = new StockSharp.Fix.FixOrderCondition {
                    Type = info1.PriceTakeProfit == 0 ? FixStopOrderTypes.StopLoss : FixStopOrderTypes.TakeProfit,
                    StopPrice = info1.PriceTrigger != 0? (decimal?)info1.PriceTrigger : (decimal?)null,
                    Offset = (decimal)(info1.PriceTakeProfit == 0 ? info1.PriceStopLimit : info1.PriceTakeProfit)
                };
                Debug($"2FIX-ORD: {m}");
                NewMessage?.Invoke(m);
            }
            catch (Exception err) {
                Utils.Error(err);
            }
        }

        private void FireOrderError(long originId, string err)
        {
            try {
                // Only the failed transaction id and the error text are known here, with no
                // security or portfolio. ServerTime is a DateTime, so the implicit DateTimeOffset
                // conversion applies instead of GetDateTimeOffset's zero offset.
                var m = new ExecutionMessage {
                    ExecutionType = ExecutionTypes.Transaction,
                    ServerTime = ServerTime,
                    HasOrderInfo = true,

                    OriginalTransactionId = originId,
                    OrderState = OrderStates.Failed,
                    Error = new InvalidOperationException(err)
                };
                Debug($"2FIX-ORD-ERR: {m}");
                NewMessage?.Invoke(m);
            }
            catch (Exception err2) {
                Utils.Error(err2);
            }
        }
    }
}
