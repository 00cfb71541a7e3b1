/*
 * Connects the trading platform to a prop-trading server and keeps its securities, portfolios,
 * orders, trades, positions and daily PnL current. An HTTP POST trades the login, password and
 * integration key for a session token and a WebSocket address, and a protobuf WebSocket session
 * then logs in with that token. OnConnect runs the steps in a fixed order: token login, socket
 * start (awaiting the socket login reply), account info, symbol lookup with one contract request
 * per security, then orders and positions. The account, symbol and contract steps share _cts,
 * which the request method replaces and HandleBytes cancels when the matching reply arrives.
 * Socket errors, closes and server logoff all end in WsDisconnected, which reports any cached
 * startup exception and stops the socket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using BRARIVIA.RenvaTia.RestMessages;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Network;
using static BRARIVIA.RenvaTia.RenvaTiaExtensions;
using OrderTypes = OBVENO.DataFeedsCore.OrderTypes;

namespace BRARIVIA.RenvaTia
{
    /// <summary>
    /// Represents the connector class for RenvaTia integration.
    /// </summary>
    public partial class RenvaTiaConnector : OBVENO.DataFeedsCore.AsyncConnector<string, string>
    {
        #region Properties

        /// <summary>
        /// Taken from the first entry of an info message's account list, and overwritten by each
        /// later info message that has one.
        /// </summary>
        private PropTradingProtocol.AccountHeaderMsg _accountHeader;

        /// <summary>
        /// Maps a feed symbol to its contract id, filled from contract replies and cleared at each
        /// connect. OnRegisterOrderAsync refuses symbols with no positive id here.
        /// </summary>
        private readonly Dictionary<string, long> _products = new();

        private readonly BaseLoggerSource _loggerSource = new();

        /// <summary>
        /// The 15-second timeout bounds the token request in TryLogin.
        /// </summary>
        private readonly HttpClient _httpClient = new()
        {
            Timeout = TimeSpan.FromSeconds(15),
            BaseAddress = new Uri("https://auth.example/authentication/token")
        };

        /// <summary>
        /// Remembers the client sequence id for each server order id the first time the server
        /// reports one. Later updates that carry no client id then resolve to the same order ext
        /// id.
        /// </summary>
        private readonly Dictionary<long, int> _clientIdPairs = new();

        /// <summary>
        /// Daily PnL keyed by "account|feedSymbol". It is kept across messages so that account
        /// totals can sum every symbol seen so far.
        /// </summary>
        private readonly Dictionary<string, InstrumentPnl> _instrumentPnls = new();

        /// <summary>
        /// Replaced by each cancel request. HandleBytes cancels it when any order update carries a
        /// server id, which ends the wait in OnCancelOrderAsync.
        /// </summary>
        private CancellationTokenSource _cancelOrderCts = new();

        /// <summary>
        /// Completion signal for the current request step. Each step replaces it before sending,
        /// and HandleBytes cancels it when a symbol, balance or contract reply arrives.
        /// </summary>
        private CancellationTokenSource _cts = new();

        private readonly bool _isSupportedServerOCO;

        /// <summary>
        /// Session token from TryLogin. HandleConnect sends it in the socket login request and
        /// throws if it is empty.
        /// </summary>
        private string _token;

        /// <inheritdoc />
        public override bool IsSupportedServerOCO
            => _isSupportedServerOCO;

        /// <inheritdoc />
        public override bool IsSupportedStopOrders
            => true;

        /// <inheritdoc />
        public override bool IsSupportedTradingFunctions
            => true;

        /// <inheritdoc />
        public override bool IsSupportedRussianMarket
            => false;

        /// <inheritdoc />
        public override bool IsSupportedAmericanFutures
            => true;

        /// <inheritdoc />
        public override bool IsSupportedAmericanStocks
            => true;

        /// <summary>
        /// Gets or sets the login.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets the environment ID (1|2).
        /// </summary>
        public int Environment { get; set; }

        /// <summary>
        /// Prefix for separation sponsored accounts
        /// </summary>
        public string PortfolioName { get; set; }

        /// <summary>
        /// Drives WsDisconnected. Offline makes it return at once, and Working marks a drop as a
        /// manual disconnection.
        /// </summary>
        private RenvaTiaConnectionStatus _status = RenvaTiaConnectionStatus.Offline;

        // Cached init exception
        private Exception _initException;

        /// <summary>
        /// The one socket for login, heartbeat, info, symbol, contract and order traffic. Its
        /// handlers are attached once, here in the constructor.
        /// </summary>
        private readonly ObvenoWebSocket _marketDataWebSocket;

        /// <summary>
        /// Pending socket login, set by StartClient and completed by HandleBytes on a LoginMsg. It
        /// is faulted on login failure or an early drop, and it is cleared after completing or
        /// faulting so only one path finishes it.
        /// </summary>
        private TaskCompletionSource<ObvenoWebSocket> _authTcs;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RenvaTiaConnector"/> class.
        /// </summary>
        public RenvaTiaConnector()
        {
            // Socket errors and closes both go to WsDisconnected, differing only in the flag they
            // pass.
            _marketDataWebSocket = new ObvenoWebSocket(_loggerSource);
            _marketDataWebSocket.Connected += HandleConnect;
            _marketDataWebSocket.BytesMessage += HandleBytes;
            _marketDataWebSocket.Error += HandleError;
            _marketDataWebSocket.Disconnected += HandleClose;
            // HeartbeatTimeout is a base-class setting. OnSendHeartbeat below sends the Ping
            // request.
            HeartbeatTimeout = TimeSpan.FromSeconds(10);
        }

        /// <summary>
        /// A close passes false, and an error passes true, as the manual-disconnection flag.
        /// </summary>
        private void HandleClose(ObvenoWebSocket webSocket, ObvenoWebSocket.CloseEventArgs args)
            => WsDisconnected(false);

        private void HandleError(ObvenoWebSocket webSocket, Exception error)
            => WsDisconnected(true);

        /// <summary>
        /// Returns at once when already Offline, so only the first of several overlapping drop
        /// reports does the teardown. If a socket login is still pending, it only faults that login
        /// and leaves the teardown to OnConnect's catch block.
        /// </summary>
        private async void WsDisconnected(bool manualDisconnection)
        {
            if (_status == RenvaTiaConnectionStatus.Offline)
            {
                return;
            }

            // A drop before the socket login completes fails the pending login, and OnConnect
            // then reports the error and disconnects.
            var authTcs = _authTcs;
            if (authTcs != null && authTcs.TrySetException(new InvalidOperationException("WebSocket closed before login completed")))
            {
                _authTcs = null;
                return;
            }

            // For example, a socket error while Working gives true. A close during Connecting with
            // no pending login gives false.
            var isManualDisconnected = _status == RenvaTiaConnectionStatus.Working || manualDisconnection;

            // Set before the await so that reentrant calls return at the Offline check.
            _status = RenvaTiaConnectionStatus.Offline;

            await SwitchToConnectorThreadAsync();

            // A startup failure cached by OnConnect is raised once on the connector thread and
            // then cleared.
            if (_initException != null)
            {
                _status = RenvaTiaConnectionStatus.Offline;
                RaiseError(_initException);
                _initException = null;
            }

            // May block for about ten seconds while the socket winds down.
            StopWebSocket();

            OnDisconnected(isManualDisconnected);
        }

        /// <summary>
        /// Stops the socket and blocks the calling thread, polling once per second. If the socket
        /// is still connected or connecting after ten polls, it throws TimeoutException.
        /// </summary>
        private void StopWebSocket()
        {
            _marketDataWebSocket.Stop();

            var attempts = 0;

            while (_marketDataWebSocket.IsConnected || _marketDataWebSocket.IsConnecting)
            {
                Task.Delay(1000).Wait();
                attempts++;

                if (attempts >= 10)
                {
                    throw new TimeoutException("Timed out waiting for the WebSocket to stop");
                }
            }
        }

        /// <summary>
        /// Sends the account info request and waits up to ten seconds. HandleBytes cancels _cts
        /// when a message with a non-null balance list arrives. Cancellation surfaces as
        /// TaskCanceledException, which counts as success. A delay that runs to the end throws
        /// TimeoutException, which fails OnConnect.
        /// </summary>
        private async Task RequestAccountInfoAsync()
        {
            _cts = new CancellationTokenSource();

            var request = new PropTradingProtocol.ClientRequestMsg
            {
                InfoReq = new PropTradingProtocol.InfoReqMsg
                {
                    Mode = PropTradingProtocol.InfoModeEnum.Account
                }
            };

            // _cts is replaced before sending so that a fast reply cancels the new source, not the
            // old one.
            Send(request, _marketDataWebSocket);

            try
            {
                await Task.Delay(10000, _cts.Token);
                throw new TimeoutException("Timed out waiting for server response");
            }
            catch (TaskCanceledException)
            {
                // Response has been arrived
            }
        }

        /// <summary>
        /// Sends without waiting. The reply arrives as an info message whose order list HandleBytes
        /// turns into orders, trades and positions.
        /// </summary>
        private void RequestOrdersAndPositions()
        {
            _cts = new CancellationTokenSource();

            var request = new PropTradingProtocol.ClientRequestMsg
            {
                InfoReq = new PropTradingProtocol.InfoReqMsg
                {
                    Mode = PropTradingProtocol.InfoModeEnum.OrdAndPos
                }
            };

            Send(request, _marketDataWebSocket);
        }

        /// <summary>
        /// Waits up to ten seconds for the symbol lookup reply, which HandleBytes turns into
        /// Securities. The contracts step needs those Securities, so it runs only after this reply.
        /// </summary>
        private async Task RequestSymbolsAsync()
        {
            var request = new PropTradingProtocol.ClientRequestMsg
            {
                SymbolLookup = new PropTradingProtocol.SymbolLookupReqMsg()
            };

            _cts = new CancellationTokenSource();
            Send(request, _marketDataWebSocket);

            try
            {
                await Task.Delay(10000, _cts.Token);
                throw new TimeoutException("Timed out waiting for server response");
            }
            catch (TaskCanceledException)
            {
                // Response has been arrived
            }

            await RequestContractsAsync();
        }

        /// <summary>
        /// Requests contracts one at a time, waiting up to ten seconds for each ContractMsg, so
        /// startup time grows with the number of securities. Each security's Parent must hold the
        /// lookup info set in ProcessSecurityInfo. A missing reply throws and skips the remaining
        /// securities.
        /// </summary>
        private async Task RequestContractsAsync()
        {
            foreach (var security in Securities)
            {
                _cts = new CancellationTokenSource();

                var request = new PropTradingProtocol.ClientRequestMsg
                {
                    ContractReq = new PropTradingProtocol.ContractReqMsg
                    {
                        FeedSymbol = ((PropTradingProtocol.SymbolLookupInfo)security.Parent).Symbol
                    }
                };

                Send(request, _marketDataWebSocket);

                try
                {
                    await Task.Delay(10000, _cts.Token);
                    throw new TimeoutException("Timed out waiting for server response");
                }
                catch (TaskCanceledException)
                {
                    // Response has been arrived
                }
            }
        }

        /// <summary>
        /// Stores the completion source before starting the socket so that a fast login reply finds
        /// it. If starting throws, the returned task is faulted, and OnConnect's await rethrows.
        /// </summary>
        private Task<ObvenoWebSocket> StartClient(ObvenoWebSocket socket, string url)
        {
            var tcs = new TaskCompletionSource<ObvenoWebSocket>();

            try
            {
                _authTcs = tcs;
                socket.StartClient(url, null);
                return tcs.Task;
            }
            catch (Exception exc)
            {
                LoggerHelper.LogError(this, "Failed to start the WebSocket client", exc, true);
                tcs.SetException(exc);
            }

            return tcs.Task;
        }

        /// <summary>
        /// Serializes the request as protobuf into a byte array. When the socket is not connected,
        /// it drops the request with a debug log. Failures are logged, not thrown, so a caller
        /// waiting on _cts ends by timeout instead.
        /// </summary>
        private void Send(PropTradingProtocol.ClientRequestMsg request, ObvenoWebSocket socket)
        {
            try
            {
                if (!socket.IsConnected)
                {
                    LoggerHelper.LogDebug(this, $"Skip sending {request}");
                }
                else
                {
                    byte[] data;

                    using (var stream = new MemoryStream())
                    {
                        ProtoBuf.Serializer.Serialize(stream, request);
                        data = stream.ToArray();
                    }

                    socket.SendAsync(new ReadOnlySpan<byte>(data));
                }
            }
            catch (Exception exc)
            {
                LoggerHelper.LogError(this, "Failed to send the request", exc, true);
            }
        }

        /// <summary>
        /// On socket connect, sends the login request with the session token. The reply comes back
        /// as a LoginMsg in HandleBytes.
        /// </summary>
        private void HandleConnect(ObvenoWebSocket webSocket)
        {
            LoggerHelper.LogDebug(this, $"WebSocket {webSocket.Url} connected.");

            if (string.IsNullOrEmpty(_token))
            {
                throw new NullReferenceException("There is no token");
            }

            var request = new PropTradingProtocol.ClientRequestMsg()
            {
                LoginReq = new()
                {
                    Token = _token
                }
            };

            Send(request, _marketDataWebSocket);
        }

        /// <summary>
        /// One server message can carry several sections. The switch handles Pong, LoggedOff and
        /// LoginMsg, and returns after the first two. The later sections are each checked on their
        /// own, in order, so one message can update symbols, accounts, balances, PnL, contracts and
        /// orders together.
        /// </summary>
        private async void HandleBytes(ObvenoWebSocket socket, ReadOnlyMemory<byte> message)
        {
            using var stream = new MemoryStream(message.ToArray());
            var response = new PropTradingProtocol.ServerResponseMsg();

            response = ProtoBuf.Serializer.Deserialize<PropTradingProtocol.ServerResponseMsg>(stream);

            switch (response)
            {
                // Heartbeat replies carry nothing else to process.
                case { Pong: not null }:
                    return;
                // A server logoff tears the session down like a normal close.
                case { LoggedOff: not null }:
                    WsDisconnected(false);
                    LoggerHelper.LogWarn(this, "Disconnected by server. Reason: " + response.LoggedOff.Reason);
                    return;
                case { LoginMsg: not null }:

                    // If OnConnect is still waiting on the login, faulting that wait lets its
                    // catch block do the teardown. Otherwise the session is torn down here.
                    if (!response.LoginMsg.Success)
                    {
                        var loginError = new AuthenticationException("Login failed. Reason: " + response.LoginMsg.Reason);
                        var pendingAuth = _authTcs;
                        if (pendingAuth != null && pendingAuth.TrySetException(loginError))
                        {
                            _authTcs = null;
                            return;
                        }

                        WsDisconnected(false);
                        LoggerHelper.LogError(this, "Socket login failed", loginError, true);
                        return;
                    }

                    // Completes the await in OnConnect. Clearing the field keeps a second LoginMsg
                    // from calling SetResult again, which would throw.
                    if (_authTcs != null)
                    {
                        _authTcs.SetResult(socket);
                        _authTcs = null;
                    }

                    break;
            }

            if (response.SymbolLookup is not null)
            {
                // Moves onto the connector thread before calling the base-class process methods.
                await SwitchToConnectorThreadAsync();

                foreach (var info in response.SymbolLookup.Symbols)
                {
                    ProcessSecurityInfo(info);
                }

                // Ends the wait in RequestSymbolsAsync.
                _cts.Cancel();
            }

            if (response.InfoMsg != null)
            {
                // Only the first account header is kept.
                if (response.InfoMsg.AccountLists.Count != 0)
                {
                    _accountHeader = response.InfoMsg.AccountLists[0];
                }

                if (response.InfoMsg.OrderLists.Count != 0)
                {
                    await SwitchToConnectorThreadAsync();

                    // Snapshot orders are processed with isBeginPosition true. Orders with an
                    // AvgPrice of zero produce no trade or position.
                    foreach (var order in response.InfoMsg.OrderLists)
                    {
                        ProcessOrderInfo(order, true);

                        if (order.AvgPrice == 0)
                        {
                            continue;
                        }

                        ProcessMyTradeInfo(order);
                        // Snapshot orders pass false for the position flag, while live updates
                        // below pass true.
                        ProcessPositionInfo(order, false);
                    }
                }
            }

            // Each balance creates or updates its portfolio. The wait in RequestAccountInfoAsync
            // ends even when the list is empty.
            if (response.BalanceInfoes != null)
            {
                if (response.BalanceInfoes.Count != 0)
                {
                    await SwitchToConnectorThreadAsync();

                    foreach (var balance in response.BalanceInfoes)
                    {
                        RequestPortfolio(balance);
                    }
                }

                _cts.Cancel();
            }

            // Groups the PnL entries by account, so each account's portfolio is updated once per
            // message.
            if (response.DailyPls is { Count: not 0 })
            {
                await SwitchToConnectorThreadAsync();

                foreach (var accountPls in response.DailyPls.GroupBy(pl => pl.AccNumber))
                {
                    var portfolioName = GetPortfolioName(accountPls.Key);

                    foreach (var pl in accountPls)
                    {
                        // Entries are keyed by account and feed symbol, and later values replace
                        // earlier ones.
                        _instrumentPnls[accountPls.Key + "|" + pl.FeedSymbol] = new InstrumentPnl
                        {
                            Pnl = (decimal)pl.DailyPl,
                            NetPnl = (decimal)pl.DailyNetPl
                        };
                    }

                    // The totals sum every stored symbol entry of this account, not just the ones
                    // in this group. For example, 100 and -40 give 60.
                    var accountPrefix = accountPls.Key + "|";
                    var pnlTotal = _instrumentPnls.Where(p => p.Key.StartsWith(accountPrefix, StringComparison.Ordinal)).Sum(p => p.Value.Pnl);
                    var netPnlTotal = _instrumentPnls.Where(p => p.Key.StartsWith(accountPrefix, StringComparison.Ordinal)).Sum(p => p.Value.NetPnl);

                    // Writes the account totals to the portfolio's CommonPnL and PleasePnL.
                    ProcessPortfolio(portfolioName, portfolioName, portfolio =>
                    {
                        portfolio.CommonPnL = (double)pnlTotal;
                        portfolio.PleasePnL = (double)netPnlTotal;
                    });
                }
            }
            // Records the contract id for order entry. _cts is cancelled even when the symbol is
            // empty, so the contract wait still ends.
            if (response.ContractMsg is { } contractMsg)
            {
                if (!string.IsNullOrEmpty(contractMsg.FeedSymbol))
                {
                    var feedSymbol = contractMsg.FeedSymbol;
                    _products[feedSymbol] = contractMsg.ContractId;
                }

                _cts.Cancel();
            }

            if (response.OrderInfoes is { Count: not 0 })
            {
                // Runs before the thread switch, so a pending cancel wait ends as soon as the
                // message is read.
                if (response.OrderInfoes.Any(order => order.OrgServerId > 0))
                {
                    _cancelOrderCts.Cancel();
                }

                await SwitchToConnectorThreadAsync();

                foreach (var order in response.OrderInfoes)
                {
                    // Live order updates pass isBeginPosition false for the order and true for the
                    // position.
                    ProcessOrderInfo(order, false);

                    if (order.AvgPrice == 0)
                    {
                        continue;
                    }

                    ProcessMyTradeInfo(order);
                    ProcessPositionInfo(order, true);
                }
            }
        }

        /**
         * <summary>
         * Metadata about pnl change
         * </summary>
         */
        public class InstrumentPnl
        {
            /// <summary>
            /// Converted to decimal from the protobuf daily PnL doubles.
            /// </summary>
            public decimal Pnl { get; set; }

            public decimal NetPnl { get; set; }
        }

        /// <inheritdoc/>
        protected override void OnSendHeartbeat()
        {
            // Pings the server with Connected set; the server answers with a Pong, which
            // HandleBytes ignores.
            var request = new PropTradingProtocol.ClientRequestMsg()
            {
                Ping = new()
                {
                    Connected = true
                }
            };

            Send(request, _marketDataWebSocket);

            base.OnSendHeartbeat();
        }

        #region BaseConnector

        /// <inheritdoc />
        protected override OBVENO.DataFeedsCore.ISecurityPositionManager CreatePositionManager(OBVENO.DataFeedsCore.Position position)
            => new OBVENO.DataFeedsCore.SecurityPositionManager(this, position)
            {
                CalculateAveragePrice = true
            };

        /// <inheritdoc />
        protected override async void OnConnect()
        {
            // Resets the cached error and contract ids so that each connect starts fresh. Any
            // failure below is caught and cached, and WsDisconnected then raises it and tears
            // down.
            _initException = null;
            _status = RenvaTiaConnectionStatus.Connecting;

            _products.Clear();

            base.OnConnect();

            try
            {
                await SwitchToConnectorThreadAsync();

                var response = await TryLogin(Login, Password, Token, Environment);

                _token = response.Token;

                // Refuses to start while the socket from an earlier session is still active.
                if (_marketDataWebSocket.IsConnected || _marketDataWebSocket.IsConnecting)
                {
                    throw new InvalidOperationException("WebSocket is panic");
                }

                // Awaiting this only finishes once HandleBytes sees a successful LoginMsg and
                // completes _authTcs. A failed login, or a drop before login, faults it, so the
                // await then throws.
                await StartClient(_marketDataWebSocket, response.WsBase);

                // Order matters: contracts need the symbols, and order entry needs the contracts.
                // The orders-and-positions request is not awaited, so OnConnected fires before
                // that snapshot arrives.
                await RequestAccountInfoAsync();

                await RequestSymbolsAsync();

                RequestOrdersAndPositions();

                _status = RenvaTiaConnectionStatus.Working;
                OnConnected();
            }
            catch (Exception exc)
            {
                // Cached so that WsDisconnected raises it on the connector thread. The status is
                // still Connecting here, so WsDisconnected does not return early.
                _initException = exc;
                WsDisconnected(false);
                LoggerHelper.LogError(this, "AsyncConnectorPlugin error in OnConnect", exc, true);
            }
        }

        /// <inheritdoc />
        protected override void OnDisconnect()
        {
            // Disconnecting is set while the socket stops, and Offline only after OnDisconnected
            // runs.
            _status = RenvaTiaConnectionStatus.Disconnecting;

            StopWebSocket();

            OnDisconnected(false);

            _status = RenvaTiaConnectionStatus.Offline;
        }

        /// <inheritdoc />
        protected override async Task OnSearchSecuritiesAsync(OBVENO.DataFeedsCore.SecurityFilter filter)
        {
            // Waits for queued connector work, then filters the Securities already loaded from the
            // symbol lookup. An empty result is reported with an exception.
            await WaitConnectorQueueAsync();

            var instruments = Securities.Filter(filter, true, true, true).CastToArray();
            var searchException = instruments.Length == 0 ? new Exception("No instruments found for " + filter.Code) : null;

            RaiseSearchSecuritiesResult(filter, searchException, instruments);
        }

        /// <inheritdoc />
        protected override void OnSearchSecurities(string securityId)
        {
            // Searches by code alone, with an unspecified security type.
            OnSearchSecurities(new OBVENO.DataFeedsCore.SecurityFilter
            {
                Code = securityId,
                Type = OBVENO.DataFeedsCore.SecType.Unspecified
            });
        }

        /// <inheritdoc />
        protected override IEnumerable<OBVENO.DataFeedsCore.Portfolio> OnGetPortfolios(OBVENO.DataFeedsCore.Security security)
            => Portfolios;

        /// <inheritdoc />
        protected override Task OnSubscribeMarketDataAsync(OBVENO.DataFeedsCore.Security security, OBVENO.DataFeedsCore.SubscriptionType subscriptionTypes)
            => Task.CompletedTask;

        /// <inheritdoc />
        protected override Task OnUnsubscribeMarketDataAsync(OBVENO.DataFeedsCore.Security security, OBVENO.DataFeedsCore.SubscriptionType subscriptionTypes)
            => Task.CompletedTask;

        /// <inheritdoc />
        protected override Task OnRegisterOrderAsync(OBVENO.DataFeedsCore.Order order)
        {
            // Needs the contract id recorded from a contract reply; otherwise it throws before
            // sending.
            var symbol = ((PropTradingProtocol.SymbolLookupInfo)order.Security.Parent).Symbol;

            if (!_products.TryGetValue(symbol, out var productId)
                || productId <= 0)
            {
                throw new NullReferenceException("Failed to retrieve the contract ID data from server for subscription to trading events for " + order.Security.Code);
            }

            var request = new PropTradingProtocol.ClientRequestMsg
            {
                Orders =
                {
                    new PropTradingProtocol.OrderMsg
                    {
                        // Stop and stop-limit orders send TriggerPrice as Price, and stop-limit
                        // also sends order.Price as LimitPrice. Quantity is signed by direction: a
                        // buy of 5 sends 5, and a sell of 5 sends -5. SeqClientId carries ExtId,
                        // and ProcessOrderInfo uses the returned OrgClientId as the order ext id.
                        OrderInsert = new()
                        {
                            Price = order.Type is OrderTypes.Stop or OrderTypes.StopLimit ? (double)order.TriggerPrice : (double)order.Price,
                            AccNumber = order.Portfolio.UserId,
                            ContractId = productId,
                            OrderType = order.Type switch
                            {
                                OrderTypes.Limit => PropTradingProtocol.OrderTypeEnum.Limit,
                                OrderTypes.Market => PropTradingProtocol.OrderTypeEnum.Market,
                                OrderTypes.Stop => PropTradingProtocol.OrderTypeEnum.Stop,
                                OrderTypes.StopLimit => PropTradingProtocol.OrderTypeEnum.StopLimit,
                                _ => throw new ArgumentOutOfRangeException("Unsupported order type " + order.Type)
                            },
                            SeqClientId = (int)order.ExtId,
                            LimitPrice = order.Type == OrderTypes.StopLimit ? (double)order.Price : 0,
                            Quantity = (int)((order.Direction == OBVENO.DataFeedsCore.OrderDirections.Buy ? 1 : -1) * order.QuantityToFill)
                        }
                    }
                }
            };

            Send(request, _marketDataWebSocket);

            return Task.CompletedTask;
        }

        /// <inheritdoc />
        protected override async Task OnCancelOrderAsync(OBVENO.DataFeedsCore.Order order, long extId)
        {
            // order.Id must hold the numeric server order id. Convert.ToInt64 throws for text that
            // is not a number.
            var orderRemove = new PropTradingProtocol.OrderRemoveMsg
            {
                AccNumber = order.Portfolio.UserId,
                OrgServerId = Convert.ToInt64(order.Id)
            };

            var request = new PropTradingProtocol.ClientRequestMsg();
            request.Orders.Add(new PropTradingProtocol.OrderMsg { OrderRemove = orderRemove });
            // A new source is created before sending. The IsCancellationRequested check skips the
            // wait if a reply already arrived. Otherwise the method waits up to ten seconds and
            // then throws TimeoutException.
            _cancelOrderCts = new CancellationTokenSource();
            Send(request, _marketDataWebSocket);

            //Waiting for execution cancellation order PropTrading response
            if (!_cancelOrderCts.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(10000, _cancelOrderCts.Token);
                    throw new TimeoutException("Timed out waiting for cancel order response");
                }
                catch (TaskCanceledException)
                {
                    // Response has been arrived
                }
            }
        }

        #endregion

        #region Authentication

        /// <summary>
        /// Tries to login with the botAPI token.
        /// </summary>
        /// <param name="userName">The login.</param>
        /// <param name="password">The password.</param>
        /// <param name="token">Integration token.</param>
        /// <param name="environment">Environment Id (1|2).</param>
        /// <returns>
        /// The authentication response.
        /// </returns>
        public async Task<AuthResponse> TryLogin(string userName, string password, string token, int environment)
        {
            // Posts the credentials as JSON and sends the integration key in a header. Any status
            // other than 200 throws HttpRequestException. The WebSocket address comes from the
            // first value of the x-lb response header, when the header is present.
            var body = new AuthRequest
            {
                Login = userName,
                Password = password,
                Environment = environment
            };

            var httpRequest = new HttpRequestMessage(HttpMethod.Post, "https://auth.example/authentication/token")
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json"),
            };

            httpRequest.Headers.Add("x-secret-key", token);

            var httpResponse = await _httpClient.SendAsync(httpRequest).ConfigureAwait(false);

            var responseBodyJson = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (httpResponse.StatusCode != HttpStatusCode.OK)
            {
                throw new HttpRequestException("Invalid token");
            }

            var authResponse = JsonConvert.DeserializeObject<AuthResponse>(responseBodyJson);
            // ReSharper disable once PossibleNullReferenceException
            if (httpResponse.Headers.TryGetValues("x-lb", out var xLbs))
            {
                 authResponse.WsBase = xLbs.First();
            }

            return authResponse;
        }

        #endregion

        #region Process methods

        /// <summary>
        /// Creates or updates the account's portfolio. UserId holds the account number, which
        /// OnRegisterOrderAsync and OnCancelOrderAsync send as AccNumber.
        /// </summary>
        private void RequestPortfolio(PropTradingProtocol.BalanceMsg account)
            => ProcessPortfolio(GetPortfolioName(account.AccNumber), GetPortfolioName(account.AccNumber), portfolio =>
            {
                portfolio.UserId = account.AccNumber;
                portfolio.Balance = (decimal)account.Value;
            });

        /// <summary>
        /// For example, PortfolioName "Demo" and account 42 give "Demo_Julia_42", and an empty
        /// PortfolioName gives "Julia_42".
        /// </summary>
        private string GetPortfolioName(long accountNumber)
            => (string.IsNullOrEmpty(PortfolioName) ? string.Empty : PortfolioName + "_") + "Julia_" + accountNumber;

        #endregion

        #region Local

        /// <summary>
        /// The security id is the trimmed platform code joined to the exchange. Parent keeps the
        /// lookup info, whose Symbol is later used for contract and order requests. Decimals are
        /// fixed at 2, and futures and stocks get USD as their currency.
        /// </summary>
        private void ProcessSecurityInfo(PropTradingProtocol.SymbolLookupInfo info)
        {
            var code = RenvaTiaExtensions.GetPlatformName(info.Symbol).TrimContractName();
            var exchange = info.Exchange;

            ProcessSecurity(code, $"{code}-{exchange}", info, (lookupInfo, _, security) =>
            {
                security.Parent = lookupInfo;
                security.Decimals = 2;

                if (security.SecurityType is OBVENO.DataFeedsCore.SecType.Future or OBVENO.DataFeedsCore.SecType.Stock)
                {
                    security.Currency = "USD";
                }
            });
        }

        /// <summary>
        /// Creates the account's portfolio if it is missing. The ext id is OrgClientId when
        /// positive, else the pair remembered for the server id, else a hash of the server id and
        /// security id.
        /// </summary>
        private void ProcessOrderInfo(PropTradingProtocol.OrderInfoMsg info, bool isBeginPosition)
        {
            var securityId = RenvaTiaExtensions.GetPlatformName(info.FeedSymbol);

            // ReSharper disable once UnusedVariable
            var security = Securities.FirstOrDefault(i => i.SecurityId == securityId);

            var portfolioId = Portfolios.FirstOrDefault(p => p.Name == GetPortfolioName(info.AccNumber))?.AccountID;

            if (portfolioId == null)
            {
                var portfolioName = GetPortfolioName(info.AccNumber);
                ProcessPortfolio(portfolioName, portfolioName, _ => { });
                portfolioId = portfolioName;
            }

            var transactionId = info.OrgServerId;
            if (info.OrgClientId > 0)
            {
                // Stored so that later updates for this server id without a client id keep the
                // same ext id.
                _clientIdPairs[info.OrgServerId] = info.OrgClientId;
            }
            var transactionExtId = info.OrgClientId;
            if (transactionExtId <= 0)
            {
                transactionExtId = _clientIdPairs.TryGetValue(info.OrgServerId, out var extId) ? extId : CreateExtId(transactionId, securityId);
            }

            ProcessOrder(portfolioId, securityId, transactionExtId, (isNew, order) =>
                {
                    FillOrder(info, order);
                });
        }

        /// <summary>
        /// Derives a non-negative ext id from the hash of the server id text joined to the security
        /// id.
        /// </summary>
        private int CreateExtId(long transactionId, string securityId) => Math.Abs((transactionId + securityId).GetHashCode());

        /// <summary>
        /// Shared by the position and trade paths. It maps the feed symbol to a security id and
        /// creates the account's portfolio if it is missing.
        /// </summary>
        private (string securityId, string portfolioId) ProcessFeedSymbol(string feedSymbol, long accountNumber)
        {
            var securityId = RenvaTiaExtensions.GetPlatformName(feedSymbol);

            var portfolioId = Portfolios.FirstOrDefault(p => p.Name == GetPortfolioName(accountNumber))?.AccountID;

            if (portfolioId == null)
            {
                var portfolioName = GetPortfolioName(accountNumber);
                ProcessPortfolio(portfolioName, portfolioName, _ => { });
                portfolioId = portfolioName;
            }

            return (securityId, portfolioId);
        }

        /// <summary>
        /// The callback returns true for a new position or when isBeginPosition is set.
        /// </summary>
        private void ProcessPositionInfo(PropTradingProtocol.OrderInfoMsg info, bool isBeginPosition)
        {
            var (securityId, portfolioId) = ProcessFeedSymbol(info.FeedSymbol, info.AccNumber);

            ProcessPosition(portfolioId, securityId, (isNew, _) => isNew || isBeginPosition);
        }

        /// <summary>
        /// Resolves the ext id the same way as ProcessOrderInfo so the trade links to its order.
        /// The trade id is the server order id, or the feed symbol when there is none.
        /// </summary>
        private void ProcessMyTradeInfo(PropTradingProtocol.OrderInfoMsg info)
        {
            var (securityId, portfolioId) = ProcessFeedSymbol(info.FeedSymbol, info.AccNumber);

            var transactionExtId = info.OrgClientId;
            if (transactionExtId <= 0)
            {
                transactionExtId = _clientIdPairs.TryGetValue(info.OrgServerId, out var extId) ? extId : CreateExtId(info.OrgServerId, securityId);
            }

            var transactionId = info.OrgServerId > 0 ? info.OrgServerId.ToString() : info.FeedSymbol;

            ProcessMyTrade(transactionExtId, transactionId, trade =>
            {
            });
        }
        #endregion
    }
}
