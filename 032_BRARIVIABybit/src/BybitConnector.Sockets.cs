/*
 * Handles the websocket side of the Bybit connector: it opens and authenticates three sockets,
 * sends subscriptions to the socket that fits each topic, and routes every parsed message by its
 * runtime type to a handler. Each handler wraps the exchange records in a small context object and
 * passes that object's apply method to the base connector's Process* calls. A connect task is
 * parked in pendingSocketConnects until the socket opens (public linear) or answers its auth
 * request (the other two). A disconnect on any socket closes all connections, and only the first
 * socket error is kept in lastError.
 */
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Dom;
using OBVENO.DataFeedsCore.Rebate;
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Restrictions;
using BRARIVIA.Bybit.Messages;
using BRARIVIA.Bybit.Models;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Network;
using Security = OBVENO.DataFeedsCore.Security;
using ServicePointManager = System.Net.ServicePointManager;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System;
using System.Threading.Tasks;
using System.Linq;
using Newtonsoft.Json;
using Portfolio = OBVENO.DataFeedsCore.Portfolio;
using System.Collections;

namespace BRARIVIA.Bybit
{
    public partial class BybitConnector : AsyncConnector<string, string>, ILiquidationFeed, IDataFeedConnector, ILoggerSource, IRebateProvider
    {
        /// <summary>
        /// Keeps one position per symbol and hands each one to ProcessPosition. Only positions that
        /// pass HasOpenStatus count. The first record seen for a symbol is stored, and a later
        /// record replaces it only if its Size is non-zero. For example, with [A size 0, A size 5,
        /// A size 0] the record with size 5 wins. With [A size 3, A size 0] the record with size 3
        /// stays.
        /// </summary>
        private void UpdatePositions(IEnumerable<BybitPositionInfo> positions)
        {
            positions = positions.Where(DelegateCache.Instance.HasOpenStatus);
            Dictionary<string, BybitPositionInfo> latestBySymbol = new Dictionary<string, BybitPositionInfo>();
            foreach (IGrouping<string, BybitPositionInfo> group in positions.GroupBy(DelegateCache.Instance.GetPositionSymbol))
            {
                foreach (BybitPositionInfo position in group)
                {
                    if (latestBySymbol.TryGetValue(position.Symbol, out var existing))
                    {
                        if (position.Size != 0m)
                        {
                            latestBySymbol[existing.Symbol] = position;
                        }
                    }
                    else
                    {
                        latestBySymbol.Add(position.Symbol, position);
                    }
                }
            }
            foreach (BybitPositionInfo position in latestBySymbol.Values)
            {
                // Snapshot and Info hold the same record, and the GetBaseCurrency result of its
                // symbol is used as the key passed to ProcessPosition.
                PositionContext context = new PositionContext();
                context.Connector = this;
                context.Snapshot = position;
                context.Info = context.Snapshot;
                context.MarginMode = GetBaseCurrency(context.Info.Symbol);
                ProcessPosition(context.MarginMode, context.Snapshot.Symbol, context.UpdatePosition);
            }
        }

        /// <summary>
        /// Risk limits are keyed as "symbol-riskId", so symbol ABC with RiskId 3 looks up "ABC-3".
        /// A position with no RiskId returns false and a null limit without any lookup.
        /// </summary>
        private bool TryGetRiskLimit(BybitPositionInfo position, out BybitRiskLimit risk)
        {
            if (!position.RiskId.HasValue)
            {
                risk = null;
                return false;
            }
            return riskLimits.TryGetValue(string.Format("{0}-{1}", position.Symbol, position.RiskId.Value), out risk);
        }

        /// <summary>
        /// Uses the client link id as the numeric order id when it parses as a long. Otherwise it
        /// falls back to the absolute hash of the exchange id. The warning is logged only when a
        /// non-blank link id failed to parse, so an empty link id falls back without a warning.
        /// </summary>
        private long ParseOrderId(string id, string linkId)
        {
            if (!long.TryParse(linkId, out var result))
            {
                result = Math.Abs(id.GetHashCode());
                if (!string.IsNullOrWhiteSpace(linkId))
                {
                    this.LogWarn($"Can not convert linkId to long, linkId:{linkId}, hashcode:{result}", Array.Empty<object>());
                }
            }
            return result;
        }

        /// <summary>
        /// Each execution is reported as a user trade under the id from ParseOrderId, together with
        /// the exchange order id.
        /// </summary>
        private void ProcessExecutions(IEnumerable<BybitExecution> executions)
        {
            foreach (BybitExecution execution in executions)
            {
                ExecutionContext context = new ExecutionContext();
                context.Execution = execution;
                long orderId = ParseOrderId(context.Execution.OrderId, context.Execution.OrderLinkId);
                ProcessMyTrade(orderId, context.Execution.OrderId, context.ApplyExecution);
            }
        }

        /// <summary>
        /// Each order update is sent under the id from ParseOrderId and keyed by the
        /// GetBaseCurrency result of its symbol. That keeps updates for the same order on the same
        /// key as its trades.
        /// </summary>
        private void ProcessOrders(IEnumerable<BybitOrder> orders)
        {
            foreach (BybitOrder order in orders)
            {
                OrderContext context = new OrderContext();
                context.OrderData = order;
                long orderId = ParseOrderId(context.OrderData.OrderId, context.OrderData.OrderLinkId);
                string securityId = GetBaseCurrency(order.Symbol);
                ProcessOrder(securityId, order.Symbol, orderId, context.ApplyOrderUpdate);
            }
        }

        /// <summary>
        /// Feeds every level into a change tracker for the symbol, emits the resulting depth
        /// changes, and then emits best bid and best ask. Those two are emitted only when the
        /// tracker reports that they changed, so an update deep in the book produces depth changes
        /// and no quote.
        /// </summary>
        private void ProcessDomLevels(string s, IEnumerable<BybitDomLevel> levels)
        {
            DepthSecurityAssigner assigner = new DepthSecurityAssigner();
            DomBuilder.DomChangesTracker domChangesTracker = domBuilder.BeginChanges(s);
            foreach (MarketDepth marketDepth in levels.Select((BybitDomLevel level) => level.ToMarketDepth()))
            {
                domChangesTracker.TrackChange(marketDepth);
            }
            assigner.Depths = domChangesTracker.GetChanges();
            ProcessMarketDepths(s, assigner.AssignSecurity);
            if (domChangesTracker.NewBestBid != null)
            {
                ProcessBestBidAsk(s, domChangesTracker.NewBestBid);
            }
            if (domChangesTracker.NewBestAsk != null)
            {
                ProcessBestBidAsk(s, domChangesTracker.NewBestAsk);
            }
        }

        /// <summary>
        /// The symbol is the last dot-separated part of the topic. Every tick in the batch carries
        /// the open interest cached for that symbol, or 0 when no instrument info or value is
        /// known.
        /// </summary>
        private void ProcessTicks(BybitWsMessage<BybitTick[]> trades)
        {
            string symbol = GetTopicName(trades);
            decimal openInterest = instrumentInfos.TryGetValue(symbol, out var instrumentInfo) ? (instrumentInfo.OpenInterest ?? 0) : 0m;
            TradeDirection direction;
            foreach (BybitTick datum in trades.Data)
            {
                switch (datum.Side)
                {
                    case "Sell":
                        direction = TradeDirection.Buy;
                        break;
                    case "Buy":
                        direction = TradeDirection.Sell;
                        break;
                    // Any side other than "Buy" or "Sell" throws, and the remaining ticks in the
                    // batch are not processed.
                    default:
                        throw new ArgumentOutOfRangeException("Datum.Side." + datum.Side + " is not supported");
                }
                ProcessTick(symbol, 0L, datum.Timestamp, direction, datum.Price, datum.Size, string.Empty, openInterest);
            }
        }

        /// <summary>
        /// Each wallet key becomes a portfolio name through AppendPortfolio, and that account id is
        /// passed with the currency name to ProcessPortfolio.
        /// </summary>
        private void ProcessWallets(Dictionary<string, BybitWallet> portfolios)
        {
            foreach (KeyValuePair<string, BybitWallet> entry in portfolios)
            {
                WalletContext context = new WalletContext();
                context.CurrencyName = entry.Key;
                context.AccountId = AppendPortfolio(entry.Key);
                context.Wallet = entry.Value;
                ProcessPortfolio(context.CurrencyName, context.AccountId, context.ApplyTo);
            }
        }

        private void ProcessInstruments(IEnumerable<BybitInstrumentInfo> instruments)
        {
            foreach (BybitInstrumentInfo instrument in instruments)
            {
                InstrumentContext context = new InstrumentContext();
                string symbol = instrument.Symbol;

                // An unknown symbol gives null: the first message stores the full object, and
                // later ones are merged into it by IncrementUpdate.
                context.InstrumentInfo = instrumentInfos.GetValueOrDefault(symbol);
                if (context.InstrumentInfo is null)
                {
                    instrumentInfos[symbol] = instrument;
                    context.InstrumentInfo = instrument;
                }
                else
                {
                    context.InstrumentInfo.IncrementUpdate(instrument);
                }
                GetBaseCurrency(context.InstrumentInfo.Symbol);
                ProcessSecurity(symbol, context.ApplyInstrument);
            }
        }

        /// <summary>
        /// Yields the three sockets in a fixed order, so stopping and event wiring always cover the
        /// same set.
        /// </summary>
        private IEnumerable<ObvenoWebSocket> EnumerateSockets()
        {
            yield return dataWebSocket;
            yield return publicLinearSocket;
            yield return privateLinearSocket;
        }

        private void StopSockets()
        {
            foreach (var socket in EnumerateSockets())
            {
                socket.Stop();
            }
        }

        /// <summary>
        /// Must run once before connecting. The two authenticated sockets send auth on open, and
        /// their connect task completes later, in RouteSocketMessage, when the auth reply arrives.
        /// The public linear socket sends no auth, so its pending connect completes as soon as it
        /// opens.
        /// </summary>
        private void SubscribeSocketEvents()
        {
            dataWebSocket.Connected += AuthenticateSocket;
            privateLinearSocket.Connected += AuthenticateSocket;
            publicLinearSocket.Connected += delegate (ObvenoWebSocket ws)
            {
                LogSocketEvent(ws, "Opened " + ws.Url);
                if (pendingSocketConnects.TryRemove(ws, out var pendingConnect))
                {
                    pendingConnect.SetResult(ws);
                }
            };
            foreach (ObvenoWebSocket socket in EnumerateSockets())
            {
                socket.Message += OnSocketMessage;
                socket.Disconnected += OnSocketDisconnected;
                socket.Error += delegate (ObvenoWebSocket ws, Exception ex)
                {
                    // Only the first error is stored, so later errors are logged but do not
                    // replace it.
                    if (lastError == null)
                    {
                        lastError = ex;
                    }
                    LogSocketError(ws, "Websocket error", ex);
                };
            }
        }

        /// <summary>
        /// Returns a task that completes when the socket is ready, as described for the Connected
        /// handlers. The pending entry is registered before StartClient so that an open or reply
        /// arriving at once can find it. A failure inside StartClient faults the returned task
        /// instead of throwing. Missing credentials, however, throw directly before anything
        /// starts.
        /// </summary>
        private Task<ObvenoWebSocket> ConnectSocketAsync(ObvenoWebSocket ws, string uri)
        {
            if (string.IsNullOrWhiteSpace(ApiKey))
            {
                throw new ArgumentNullException("ApiKey");
            }
            if (string.IsNullOrWhiteSpace(Secret))
            {
                throw new ArgumentNullException("Secret");
            }

            TaskCompletionSource<ObvenoWebSocket> taskCompletionSource = new TaskCompletionSource<ObvenoWebSocket>();
            try
            {
                LogSocketInfo(ws, "Opening " + uri);
                pendingSocketConnects.TryAdd(ws, taskCompletionSource);
                ws.StartClient(uri);
                return taskCompletionSource.Task;
            }
            catch (Exception ex)
            {
                LogSocketError(ws, "Error on connect to websocket", ex);
                taskCompletionSource.SetException(ex);
            }
            return taskCompletionSource.Task;
        }

        private void AuthenticateSocket(ObvenoWebSocket ws)
        {
            LogSocketEvent(ws, "Opened " + ws.Url + ", sending auth");
            // Expiry is the adjusted timestamp plus 5000, sent as text. The signature covers
            // "GET/realtime" followed by that same text, so both must use the identical string.
            string expires = (GetAdjustedTimestamp() + 5000L).ToString();
            string signature = ComputeSignature(Secret, "GET/realtime" + expires);
            BybitWsAuth pkt = new BybitWsAuth
            {
                ApiKey = ApiKey,
                Expires = expires,
                Signature = signature
            };
            SendPayload(pkt, ws);
        }

        /// <summary>
        /// A drop on any one socket closes all connections, not just the one that disconnected.
        /// </summary>
        private void OnSocketDisconnected(ObvenoWebSocket socket, ObvenoWebSocket.CloseEventArgs closeArgs)
        {
            CloseConnectionsAsync(null);
        }

        /// <summary>
        /// Dispatches on the concrete generic message type. Each branch returns, so a message is
        /// handled once, and unmatched types are only logged at debug level.
        /// </summary>
        private void RouteSocketMessage(ObvenoWebSocket ws, object message)
        {
            if (message is BybitWsMessage<BybitTick[]> trades)
            {
                ProcessTicks(trades);
                return;
            }
            if (message is BybitWsMessage<BybitDomLevel[]> snapshot)
            {
                ProcessDomLevels(GetTopicName(snapshot), snapshot.Data);
                return;
            }
            if (message is BybitWsMessage<BybitDelta<BybitDomLevel>> delta)
            {
                BybitDelta<BybitDomLevel> deltaData = delta.Data;
                // Delta levels are replayed as deletes, then updates, then inserts through the
                // same tracker as a snapshot.
                ProcessDomLevels(GetTopicName(delta), Enumerable.Concat<BybitDomLevel>(Enumerable.Concat<BybitDomLevel>(deltaData.Delete, deltaData.Update), deltaData.Insert));
                return;
            }
            if (message is BybitWsMessage<BybitPositionInfo[]> positions)
            {
                UpdatePositions(positions.Data);
                return;
            }
            if (message is BybitWsMessage<BybitOrder[]> orders)
            {
                ProcessOrders(orders.Data);
                return;
            }
            if (message is BybitWsMessage<BybitExecution[]> executions)
            {
                ProcessExecutions(executions.Data);
                return;
            }
            if (message is BybitWsMessage<BybitLiquidation> liquidation)
            {
                EmitLiquidation(liquidation.Data);
                return;
            }
            if (message is BybitWsResponse response)
            {
                // A pending connect completes on the first response for its socket: the reply to
                // the "auth" sent when it opened. Any other op faults the connect task.
                if (pendingSocketConnects.TryRemove(ws, out var taskCompletionSource))
                {
                    if (response.Request.Value<string>("op") == "auth")
                    {
                        taskCompletionSource.SetResult(ws);
                    }
                    else
                    {
                        taskCompletionSource.SetException(new WebException($"Not supported: {response.Request}"));
                    }
                }
                // Any unsuccessful response is logged and raised as a connector error, whether or
                // not it resolved a pending connect.
                if (!response.Success)
                {
                    Exception error = new Exception(response.Message);
                    this.LogError(response.Message, error, true);
                    RaiseError(error);
                }
                return;
            }
            if (message is BybitWsMessage<BybitWalletInfo[]> wallets)
            {
                foreach (BybitWalletInfo w in wallets.Data)
                {
                    // A wallet with no coin that arrives on the private linear socket is named
                    // "InverseWallet" so that it still gets a portfolio key.
                    if (w.Coin == null && ws == privateLinearSocket)
                    {
                        w.Coin = "InverseWallet";
                    }
                }
                ProcessWallets(wallets.Data);
                return;
            }
            if (message is BybitWsMessage<BybitInstrumentInfo> instrument)
            {
                // A single instrument snapshot is wrapped as a one-item sequence so that it shares
                // the merge path with deltas.
                ProcessInstruments(Utils.Common.IEnumerableExt.Yield<BybitInstrumentInfo>(instrument.Data));
                return;
            }
            if (message is BybitWsMessage<BybitDelta<BybitInstrumentInfo>> instruments)
            {
                // Only the Update part of an instrument delta is applied.
                ProcessInstruments(instruments.Data.Update);
                return;
            }
            this.LogDebug("Unmanaged message received", message);
        }

        /// <summary>
        /// Returns the text after the last dot, for example "orderBook.25.XYZ" gives "XYZ". A topic
        /// with no dot is returned whole, because LastIndexOf gives -1 and Substring(0) is the full
        /// string.
        /// </summary>
        private string GetTopicName<T>(BybitWsMessage<T> pkt)
        {
            int lastDot = pkt.Topic.LastIndexOf('.');
            return pkt.Topic.Substring(lastDot + 1);
        }

        /// <summary>
        /// Applies the same last-dot rule to the first subscription argument only, and throws when
        /// Args is null.
        /// </summary>
        private string GetTopicName(BybitWsSubscribe pkt)
        {
            if (pkt.Args == null)
            {
                throw new ArgumentNullException("pkt.Args", "Can not get param if is null");
            }
            int lastDot = Enumerable.First<string>(pkt.Args).LastIndexOf('.');
            return Enumerable.First<string>(pkt.Args).Substring(lastDot + 1);
        }

        /// <summary>
        /// USDT instruments go to the public or private linear socket according to IsPublic, and
        /// every other symbol goes to dataWebSocket. A blank symbol or a disconnected target socket
        /// is logged and the packet is dropped.
        /// </summary>
        private void SendSubscription(BybitWsSubscribe pkt)
        {
            string topicParam = GetTopicName(pkt);
            if (string.IsNullOrWhiteSpace(topicParam))
            {
                this.LogError($"Can not detect symbol from packet {pkt}", Array.Empty<object>());
                return;
            }
            bool isUsdtInstrument = IsUsdtInstrument(topicParam);
            bool isPublic = pkt.IsPublic;
            ObvenoWebSocket socket;
            if (isUsdtInstrument)
            {
                socket = isPublic ? publicLinearSocket : privateLinearSocket;
            }
            else
            {
                socket = dataWebSocket;
            }

            if (!socket.IsConnected)
            {
                this.LogError($"Attempt to subscribe when socket is not connected: {pkt}", Array.Empty<object>());
                return;
            }

            SendPayload(pkt, socket);
        }

        /// <summary>
        /// Auth packets are logged only by type name, so the key and signature never reach the
        /// logs. Serialization and send failures are logged rather than thrown. SendAsync is not
        /// awaited, so errors it reports later do not reach this catch.
        /// </summary>
        private void SendPayload(object pkt, ObvenoWebSocket ws)
        {
            bool hideSecrets = pkt is BybitWsAuth;
            object loggedPacket = hideSecrets ? nameof(BybitWsAuth) : pkt;
            if (ws == null)
            {
                this.LogDebug($"Can not  send subscribe because can not determinate ws to symbol '{loggedPacket}', guess that it is private channel, so we should do nothing", Array.Empty<object>());
                return;
            }
            string json;
            try
            {
                LogSocketDebug(ws, "Trying to subscribe with packet: ", new object[] { loggedPacket });
                json = JsonConvert.SerializeObject(pkt);
            }
            catch (Exception ex)
            {
                this.LogError("Can not serialize object", ex, true);
                return;
            }
            string loggedText = hideSecrets ? nameof(BybitWsAuth) : json;
            try
            {
                if (!ws.IsConnected)
                {
                    this.LogDebug("Client is not connected (Valid but not supported now): " + loggedText, Array.Empty<object>());
                }
                else
                {
                    LogSocketDebug(ws, "Sending private subscribe: ", new object[] { loggedText });
                    ws.SendAsync(json);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error sending message over WS", ex, true);
            }
        }

        private void LogSocketEvent(ObvenoWebSocket ws, string message)
        {
            // Prefixes log lines with the socket's hash code so that entries from the three
            // sockets can be told apart. A null socket gives an empty prefix.
            this.LogDebug($"{ws?.GetHashCode()}: {message}", Array.Empty<object>());
        }
    }
}
