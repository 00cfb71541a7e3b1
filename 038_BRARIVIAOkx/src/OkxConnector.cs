/*
 * Connects a trading platform to the OKX exchange over REST and WebSockets. REST calls go through
 * RestRequest, which builds a request signed with an HMAC-SHA256 of timestamp, method, path and
 * body, sends it on one shared HttpClient and deserializes the reply with the OKX JSON converter.
 * WebsocketAuthorization connects and logs in the private socket;
 * WebsocketBalanceAndPositionSubscribe then waits for that socket to be open before it subscribes.
 * When a socket disconnects, every socket is dropped, portfolio data is cleared and ConnectAsync
 * is retried every five seconds until the connector reports connected. Rate limiters raise
 * Throttle events, which are logged with flood protection.
 */
namespace BRARIVIA.Okx
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Globalization;
    using System.IO.Compression;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.WebSockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using OBVENO.DataFeedsCore;
    using OBVENO.DataFeedsCore.Dom;
    using OBVENO.Serializers;

    using BRARIVIA.Okx.Common;
    using BRARIVIA.Okx.RestMessages;
    using BRARIVIA.Okx.RestMessages.Account;
    using BRARIVIA.Okx.RestMessages.Market;
    using BRARIVIA.Okx.RestMessages.Trade;
    using BRARIVIA.Okx.WsMessages.Pushes;
    using BRARIVIA.Okx.WsMessages.Requests;
    using BRARIVIA.Okx.WsMessages.Responses;

    using Utils.Common;
    using Utils.Common.Collections.Synchronized;
    using Utils.Common.Logging;
    using Utils.Common.Network;

    using CancellationTokenSource = System.Threading.CancellationTokenSource;

    /// <summary>
    /// OKX connector class.
    /// </summary>
    public partial class OkxConnector : AsyncConnector<string, string>
    {
        #region Fields

        private static readonly decimal MinimalLot = 0.01m;

        /// <summary>
        /// Shared by every REST call, with a 15-second timeout. Request URIs are relative to the
        /// base address, and the same relative string is what gets signed.
        /// </summary>
        private readonly HttpClient _httpClient =
            new() { Timeout = TimeSpan.FromSeconds(15), BaseAddress = new Uri(CoreConstants.ExchangeRestApi) };

        /// <summary>
        /// Keyed by string, so a repeated key overwrites the stored decimal instead of adding a
        /// second entry.
        /// </summary>
        private readonly Dictionary<string, decimal> _orderBookPrecision = new();

        private readonly DomBuilder _orderBooksManager = new();
        private readonly BaseLoggerSource _orderLogger = new();

        private readonly OkxSecurityTradingOptions _optionsChecker = new();

        /// <summary>
        /// Set to Reconnecting by the disconnect handler so that further disconnect events are
        /// ignored while the reconnect loop runs.
        /// </summary>
        private OkxConnectionStatus _connectionStatus = OkxConnectionStatus.Offline;

        /// <summary>
        /// When not null, RestRequest returns default without sending anything.
        /// </summary>
        private Exception? connectException;
        private decimal CurrencyAvailable;
        private decimal CurrencyBalance;
        private decimal CurrencyUsed;
        private decimal FundingUsed;
        private decimal FundingTotal;
        private decimal FundingAvailable;
        private decimal FuturesUsed;
        private decimal FuturesTotal;
        private decimal FuturesAvailable;
        private decimal FuturesBalance;

        private readonly bool _isSupportedServerOco;

        public OkxApiSettings ApiSettings = new();

        #region RateLimiters
        /// <summary>
        /// Its Throttle event logs the generic remaining-request count. RestRequest lowers its
        /// limit to 1 when the server answers Too Many Requests.
        /// </summary>
        private readonly RateLimiter _globalLimiter = new(10, TimeSpan.FromSeconds(2));

        /// <summary>
        /// Each limiter is built with a count and, where given, a two-second span; the constructor
        /// hooks each one to a logging handler.
        /// </summary>
        private readonly RateLimiter orders48 = new(60, TimeSpan.FromSeconds(2));
        private readonly RateLimiter order20 = new(20, TimeSpan.FromSeconds(2));
        private readonly RateLimiter openOrders20 = new(20, TimeSpan.FromSeconds(2));
        private readonly RateLimiter historyOrders60 = new(60, TimeSpan.FromSeconds(2));
        private readonly RateLimiter amendOrder20 = new(20, TimeSpan.FromSeconds(2));
        private readonly RateLimiter cancelOrder20 = new(20, TimeSpan.FromSeconds(2));

        private readonly RateLimiter transfer1 = new(decimal.One);
        private readonly RateLimiter balanceRequest1 = new(decimal.One);

        private readonly ConcurrentDictionary<string, decimal> _orderIdPrice = new();
        #endregion

        private readonly OkxJsonConverter _okxConverter = new();

        /// <summary>
        /// Concurrent, so socket tasks can be added and completed from different socket callbacks
        /// without extra locking.
        /// </summary>
        private readonly ConcurrentDictionary<ObvenoWebSocket, TaskCompletionSource<ObvenoWebSocket>> _socketTasks = new();
        
        /// <summary>
        /// A synchronized list, which lets the disconnect handler walk it while other code may
        /// change it.
        /// </summary>
        private readonly SyncList<OkxPublicWebsocket> _websockets = new();
        private readonly ObvenoWebSocket _privateWebsocket;

        /// <summary>
        /// Serializes sends on the private socket, so the login packet is not interleaved with
        /// another send guarded by the same lock.
        /// </summary>
        private readonly object _connectionLock = new();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public OkxConnector() : base()
        {
            // Starts the public socket list with one socket; more can be added to the same list
            // later.
            _websockets.Add(new OkxPublicWebsocket(this, 240));

            // The private socket logs through the order logger, keeping account traffic apart from
            // public market data.
            _privateWebsocket = new ObvenoWebSocket(_orderLogger);
            HeartbeatTimeout = TimeSpan.FromSeconds(20);
            SetRateLimiters();

            // Each Throttle handler only writes a flood-protected warning with the remaining
            // count; none of them blocks or retries.
            cancelOrder20.Throttle += CancelOrderRateReceived;
            _globalLimiter.Throttle += MainReceived;
            historyOrders60.Throttle += HistoryOrdersRateReceived;
            amendOrder20.Throttle += AmendOrderRateReceived;
            openOrders20.Throttle += OpenOrdersRateReceived;
            order20.Throttle += PlaceOrderRateReceived;
            orders48.Throttle += (_, rate) => this.LogWarnWithFloodProtection($"Orders REQ left - {rate}");
            transfer1.Throttle += TransferRateReceived;
            balanceRequest1.Throttle += BalanceRateReceived;
        }

        #region Websocket

        public string GetWsUrl(string wsUrl)
        {
            // Live accounts get the URL unchanged; demo accounts get a fixed query parameter
            // appended.
            if (!ApiSettings.DemoAccount)
                return wsUrl;
            
            return wsUrl + "?brokerId=9999";
        }
        
        private async Task WebsocketBalanceAndPositionSubscribe()
        {
            // Polls every 5 ms with no time limit, so this only returns once the private socket is
            // open.
            while (_privateWebsocket.WebSocket is not { State: WebSocketState.Open })
                await Task.Delay(5).ConfigureAwait(false);
            _privateWebsocket.SendPacketToSocket("{\"op\": \"subscribe\", \"args\": [{ \"channel\": \"balance_and_position\"}]}", CancellationToken.None, false, true);

            // The three follow-up subscriptions are started without being awaited, so this method
            // finishes before they have been sent.
            _ = WebsocketOrdersSubscribe();
            _ = WebsocketAlgoOrdersSubscribe();
            _ = WebsocketAccountsSubscribe();
        }

        /// <summary>
        /// Returns whatever the last reply seen in the 250 ms after the login was sent set; with no
        /// reply in that time the result stays false.
        /// </summary>
        private async Task<bool> WebsocketAuthorization()
        {
            var status = false;
            _privateWebsocket.EnableTwoFactorAuthorization = false;
            await _privateWebsocket.Connect(ApiSettings.PrivateWsUrl).ConfigureAwait(false);
            // Waits for a settled state, either open or closed/aborted, so a failed connect does
            // not spin forever in this loop.
            while (_privateWebsocket.WebSocket is not
                   { State: WebSocketState.Open or WebSocketState.Closed or WebSocketState.Aborted })
                await Task.Delay(5).ConfigureAwait(false);

            // Replaces any earlier handler. It is installed before the login is sent so that the
            // login reply reaches it, and it writes into the captured status local.
            _privateWebsocket.ResponseAction = (s, _, _) =>
            {
                // Text that contains a quote followed by c is read as a result with a code; any
                // other text is read as a 2FA event reply.
                if (s.Contains("\"c"))
                {
                    var message = _okxConverter.DeserializeObject<OkxResult>(s)!;
                    if (message.Code != OkxMessageCodeDefinition.SubscribeSucceed)
                    {
                        status = false;
                        this.AddInformationLog($"WebSocket not subscribe {message.Code}");
                    }
                    else
                    {
                        status = true;
                    }
                }
                else
                {
                    var message = _okxConverter.DeserializeObject<OkxTwoFaResult>(s)!;

                    if (message.Event == OkxMessageCodeDefinition.TwoFaError)
                    {
                        status = false;
                        this.AddInformationLog($"WebSocket not subscribe {message.Event}");
                    }
                    else
                    {
                        status = true;
                    }
                }
            };


            // Only a socket that exists and is not open stops the login here; a missing socket
            // object does not match this pattern.
            if (_privateWebsocket.WebSocket is { State: not WebSocketState.Open })
                return false;

            var auth = new OkxWsRequestWrapper<OkxLogin>()
            {
                Operation = "login",
                Args = new[] { OkxLogin.Create(ApiSettings.Key, ApiSettings.Secret, ApiSettings.PassPhrase) }
            };

            // The login arguments are built from key, secret and passphrase, then serialized and
            // sent under the connection lock.
            lock (_connectionLock)
            {
                _privateWebsocket.SendPacketToSocket(_okxConverter.SerializeObject(auth), CancellationToken.None);
            }

            // A fixed wait in which the response handler can update status before it is returned.
            await Task.Delay(250);

            return status;
        }

        #endregion

        #region Basic props

        /// <inheritdoc />
        public override bool IsSupportedMaxOrderCalculation => true;

        /// <inheritdoc />
        public override bool IsSupportedServerOCO => _isSupportedServerOco;

        /// <inheritdoc />
        public override bool IsSupportedStopOrders => true;

        /// <inheritdoc />
        public override bool IsSupportedTradingFunctions => true;

        /// <inheritdoc />
        public override bool IsSupportedRussianMarket => false;

        /// <inheritdoc />
        public override bool IsSupportedAmericanFutures => false;

        /// <inheritdoc />
        public override bool IsSupportedAmericanStocks => false;

        /// <inheritdoc />
        public override bool IsSupportedCrypto => true;

        /// <inheritdoc />
        protected override ISecurityTradingOptions OnGetSecurityTradingOptions(Security security) 
            => _optionsChecker;

        /// <inheritdoc />
        protected override ISecurityPositionManager CreatePositionManager(Position position) 
            => new SecurityPositionManager(this, position);

        #endregion

        #region Connection

        private bool HasConnectionSettings() => string.IsNullOrEmpty(ApiSettings.Key);

        /// <summary>
        /// Throws for an empty key or secret; the parameter name in the exception names the
        /// ApiSettings property.
        /// </summary>
        private void CheckCredentials(OkxApiSettings connectionSettings)
        {
            if (connectionSettings.Key.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(ApiSettings.Key));

            if (connectionSettings.Secret.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(ApiSettings.Secret));
        }

        private Currencies GetCurrencyFromString(string currency)
        {
            // A string that does not parse as a Currencies member yields the enum's default value,
            // not an error.
            return Enum.TryParse(currency, out Currencies cur) ? cur : default;
        }

        private async void ObvenoWebSocketDisconnected(bool _)
        {
            // The status is checked before anything else, so overlapping disconnect callbacks
            // start only one reconnect loop.
            if (_connectionStatus is OkxConnectionStatus.Reconnecting or OkxConnectionStatus.Reconnecting)
                return;

            // The status is set before the Disconnect calls so that disconnect events raised by
            // them or by failed attempts return early at the guard.
            _connectionStatus = OkxConnectionStatus.Reconnecting;

            // Cached portfolio data is cleared before reconnecting, so it is reloaded once the
            // connection is back.
            foreach (var portfolio in Portfolios)
                ClearDataForPortfolio(portfolio);

            foreach (var okxPublicWebsocket in _websockets)
            {
                okxPublicWebsocket.Disconnect();
            }
            _privateWebsocket.Disconnect();

            // Each failed attempt is followed by a five-second pause; the loop exits only when
            // IsConnected becomes true.
            while (!IsConnected)
            {
                await ConnectAsync().ConfigureAwait(false);
                await Task.Delay(5000).ConfigureAwait(false);
            }
        }

        #endregion

        #region Trading

        /// <summary>
        /// Prefixes the id with the portfolio name and an underscore when one is set: with "P1" and
        /// "123" the result is "P1_123", and with no name it stays "123".
        /// </summary>
        private string PortfolioizeOrderId(string id) 
            => (string.IsNullOrEmpty(ApiSettings.PortfolioName) ? string.Empty : $"{ApiSettings.PortfolioName}_") + id;

        private void PlaceOrderRateReceived(RateLimiter receiver, int rate)
        {
            this.LogWarnWithFloodProtection($"Place order REQ left - {rate}");
        }
        
        private void CancelOrderRateReceived(RateLimiter receiver, int rate)
        {
            this.LogWarnWithFloodProtection($"Cancel order REQ left - {rate}");
        }
        
        private void AmendOrderRateReceived(RateLimiter receiver, int rate)
        {
            this.LogWarnWithFloodProtection($"Amend order REQ left - {rate}");
        }
        
        private void OpenOrdersRateReceived(RateLimiter receiver, int rate)
        {
            this.LogWarnWithFloodProtection($"Open orders REQ left - {rate}");
        }

        private void HistoryOrdersRateReceived(RateLimiter receiver, int rate)
        {
            this.LogWarnWithFloodProtection($"History orders REQ left - {rate}");
        }

        private void TransferRateReceived(RateLimiter receiver, int rate)
        {
            this.LogWarnWithFloodProtection($"Transfers REQ left - {rate}");
        }

        private void BalanceRateReceived(RateLimiter receiver, int rate)
        {
            this.LogWarnWithFloodProtection($"Balance transfers REQ left - {rate}");
        }

        private void OrdersReceived(RateLimiter receiver, int rate)
        {
            this.LogWarnWithFloodProtection($"Orders REQ left - {rate}");
        }

        private void MainReceived(RateLimiter receiver, int rate)
        {
            this.LogWarnWithFloodProtection($"REQ left - {rate}");
        }

        #endregion

        #region Requests

        /// <summary>
        /// The four wrappers below await the matching Okx call directly and add no handling of
        /// their own.
        /// </summary>
        private async Task<OrderReqResponse> PlaceOrder(string orderData) 
            => await OkxPlaceOrder(orderData).ConfigureAwait(false);
        
        private async Task<OrderReqResponse> CancelOrder(string orderData)
            => await OkxCancelOrder(orderData).ConfigureAwait(false);

        private async Task<OrderReqResponse> AmendOrder(string orderData)
            => await OkxAmendOrder(orderData).ConfigureAwait(false);

        private async Task<LeverageResponse?> SetSecurityLeverage(string instrumentId, string marginMode, decimal leverage)
            => await OkxSetSecurityLeverage(instrumentId, marginMode, leverage).ConfigureAwait(false);

        /// <summary>
        /// A GET shortcut; the authorized flag is passed on, but CreateHttpRequest signs every
        /// request whatever its value.
        /// </summary>
        private async Task<T?> RequestToServer<T>(string requestUri, bool authorized = false, string content = "") 
            => await RestRequest<T>(HttpMethod.Get, requestUri, authorized, content).ConfigureAwait(false);
        
        /// <summary>
        /// Returns default when an earlier connect error is stored or when the server answers Too
        /// Many Requests; any other reply, error statuses included, is deserialized into T.
        /// </summary>
        private async Task<T?> RestRequest<T>(HttpMethod method, string requestUri, bool authorized, string content = "")
        {
            if (connectException is not null)
                return default;

            T? result = default(T);

            using var httpRequest = CreateHttpRequest(method, requestUri, content: content);

            var httpResponse = await _httpClient.SendAsync(httpRequest).ConfigureAwait(false);
            var res = await httpResponse.Content.ReadAsStringAsync();
            // Matching is on the reason phrase text, so a 429 whose reason phrase differs falls
            // through to deserialization.
            if (httpResponse is { IsSuccessStatusCode: false, ReasonPhrase: "Too Many Requests" })
            {
                _globalLimiter.SetLimit(1);
                return result;
            }

            result = _okxConverter.DeserializeObject<T>(res);

            return result;
        }
        
        #endregion

        private HttpRequestMessage CreateHttpRequest(HttpMethod method, string requestUri, string content = "")
        {
            var httpRequest = new HttpRequestMessage(method, requestUri);
            // A GET is signed with an empty body even if content was passed; other methods include
            // the content in the signature.
            var (timestamp, signature) = GetSignatureParameters(method, requestUri, method == HttpMethod.Get ? string.Empty : content);

            httpRequest.Headers.Add(OkxConstants.ApiKeyHeader, ApiSettings.Key);
            httpRequest.Headers.Add(OkxConstants.SignHeader, signature);
            httpRequest.Headers.Add(OkxConstants.PassPhraseHeader, ApiSettings.PassPhrase);
            httpRequest.Headers.Add(OkxConstants.TimestampHeader, timestamp);
            // Key, signature, passphrase, timestamp and expiry headers are set on each request;
            // the timestamp header must match the one that was signed.
            httpRequest.Headers.Add(OkxConstants.ExpTimeHeader, ApiSettings.ExpTime);

            return httpRequest;
        }

        /// <summary>
        /// Builds the string timestamp + upper-case method + request URI + body, signs it with
        /// HMAC-SHA256 keyed by the UTF-8 secret, and returns the timestamp and the Base64 hash.
        /// For example, a GET of "/x" signs the timestamp followed by "GET/x".
        /// </summary>
        private ValueTuple<string, string> GetSignatureParameters(HttpMethod method, string requestUri, string content = "")
        {
            var now = DateTime.UtcNow;
            // UTC time with milliseconds and a trailing Z, formatted with the invariant culture so
            // local settings cannot change the signed text.
            var timestamp = now.ToString("yyyy-MM-dd'T'HH':'mm':'ss.fff'Z'", CultureInfo.InvariantCulture);
            var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ApiSettings.Secret));
            var prehashString =
                $"{timestamp}{method.ToString().ToUpper()}{requestUri}{content}";
            var hash = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(prehashString)));
            return (timestamp, hash);
        }
    }
}
