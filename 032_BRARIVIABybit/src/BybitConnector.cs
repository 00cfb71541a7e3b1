/*
 * Connects to the Bybit exchange over REST and three websockets and keeps the per-connector state
 * for it: instrument and risk-limit caches, subscription tracking, credentials and a clock offset.
 * The constructor creates the sockets and subscribes each rate limiter's throttle event to a
 * warning logger. ApplyEndpoints fills the websocket and REST URLs from TestMode and
 * AlternateMainnet, and BuildRestUrl resolves request paths against RestUrl, so RestUrl must be
 * set before any REST call is built. ExtractResult unwraps each REST reply, throws on Bybit error
 * codes and, for the server-time endpoint, recomputes the offset that GetAdjustedTimestamp
 * subtracts from local time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Network;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Dom;
using OBVENO.DataFeedsCore.Rebate;
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Bybit.Messages;
using BRARIVIA.Bybit.Models;
using BRARIVIA.Localization;
using Security = OBVENO.DataFeedsCore.Security;

namespace BRARIVIA.Bybit
{
    public partial class BybitConnector : AsyncConnector<string, string>, ILiquidationFeed, IRebateProvider
    {
        /// <summary>
        /// One HttpClient serves every REST call of this connector; ConfigureHttpClient adds its
        /// default headers.
        /// </summary>
        private readonly HttpClient httpClient = new HttpClient();
        private readonly BybitJsonConverter jsonConverter = new BybitJsonConverter();
        private readonly DomBuilder domBuilder = new DomBuilder();
        private readonly SubscriptionCounter<string> subscriptionCounter = new SubscriptionCounter<string>();

        private readonly HashSet<string> knownSymbols = new HashSet<string>();
        private readonly Dictionary<string, BybitInstrumentInfo> instrumentInfos = new Dictionary<string, BybitInstrumentInfo>();
        private readonly Dictionary<string, BybitRiskLimit> riskLimits = new Dictionary<string, BybitRiskLimit>();
        private readonly HashSet<string> activeSymbols = new HashSet<string>();
        private readonly BybitSecurityTradingOptions tradingOptions = new BybitSecurityTradingOptions();
        private readonly HashSet<Security> subscribedSecurities = new HashSet<Security>();
        private readonly ConcurrentDictionary<ObvenoWebSocket, TaskCompletionSource<ObvenoWebSocket>> pendingSocketConnects = new ConcurrentDictionary<ObvenoWebSocket, TaskCompletionSource<ObvenoWebSocket>>();

        private readonly ObvenoWebSocket dataWebSocket;
        private readonly ObvenoWebSocket publicLinearSocket;
        private readonly ObvenoWebSocket privateLinearSocket;

        /// <summary>
        /// These limiters are static, so all connector instances in the process share the same
        /// quotas; GetOrderRateLimiter and GetQueryRateLimiter pick the test or live pair from
        /// TestMode.
        /// </summary>
        private static readonly RateLimiter orderRateLimiter = new RateLimiter(49);
        private static readonly RateLimiter queryRateLimiter = new RateLimiter(19);
        private static readonly RateLimiter testOrderRateLimiter = new RateLimiter(11);
        private static readonly RateLimiter testQueryRateLimiter = new RateLimiter(9);

        /// <summary>
        /// Step between selectable leverage values; BuildRiskInfo uses it to cut the leverage range
        /// into sections.
        /// </summary>
        private const decimal leverageIncrement = 0.1m;
        private const decimal defaultMaxLeverage = 100;

        /// <summary>
        /// Milliseconds that local time runs ahead of server time, set by ExtractResult when the
        /// server-time endpoint answers.
        /// </summary>
        private int timeOffset;
        private long lastSyncMs;
        private Exception lastError;
        private BybitDomLength domLength;
        private BybitConnectionStatus connectionStatus = BybitConnectionStatus.Offline;
        private CancellationTokenSource connectionCancellation;
        private int recvWindow;
        private string websocketUrl;
        private string websocketUrlUsdtPublic;
        private string websocketUrlUsdtPrivate;
        private string restUrl;
        private BybitDomLength domLength2;
        private string apiKey;
        private string secret;
        private bool testMode;
        private bool alternateMainnet;
        private string portfolioName;
        private int maxLeverage;
        private bool isStarted;
        private Action<IEnumerable<Order>> liquidationHandlers;
        private BybitRebateInfo rebateInfo;

        public BybitConnector()
        {
            HeartbeatTimeout = TimeSpan.FromMinutes(1);
            LoggerName = EmbeddedResourceReader.GetString(535941800);

            dataWebSocket = new ObvenoWebSocket(this);
            privateLinearSocket = new ObvenoWebSocket(this);
            publicLinearSocket = new ObvenoWebSocket(this);

            // Because the limiters are static, each new connector adds its own handler to the same
            // shared events.
            orderRateLimiter.Throttle += LogRateLimitWarning;
            queryRateLimiter.Throttle += LogRateLimitWarning;
            testOrderRateLimiter.Throttle += LogRateLimitWarning;
            testQueryRateLimiter.Throttle += LogRateLimitWarning;

            SubscribeSocketEvents();
        }

        private string BuildRestUrl(string url) => new Uri(new Uri(RestUrl), url).AbsoluteUri;

        /// <summary>
        /// With local time 10,500 ms and timeOffset 200 this returns 10,300, an estimate of the
        /// server clock.
        /// </summary>
        private long GetAdjustedTimestamp()
        {
            var timestamp = DateTime.UtcNow.ToUnixTimestampMs();
            return timestamp - timeOffset;
        }

        private RateLimiter GetOrderRateLimiter() => TestMode ? testOrderRateLimiter : orderRateLimiter;

        private RateLimiter GetQueryRateLimiter() => TestMode ? testQueryRateLimiter : queryRateLimiter;

        private void ConfigureHttpClient()
        {
            // The presence of the API key header acts as a once-only flag, so headers are not
            // added twice; both are added with empty values here.
            if (!httpClient.DefaultRequestHeaders.Contains(ApiKeyHeader))
            {
                httpClient.CancelPendingRequests();
                httpClient.DefaultRequestHeaders.Add(ApiKeyHeader, string.Empty);
                httpClient.DefaultRequestHeaders.Add(SignTypeHeader, string.Empty);
                httpClient.DefaultRequestHeaders.ExpectContinue = false;
            }
        }

        private T ExtractResult<T>(BybitWebResponse<T> response, string requestUrl)
        {
            // A null reply is reported with code -1 and the request URL.
            if (response == null) throw new BybitRestApiException(RestApiErrorDataIsNull, -1, requestUrl);

            // Any URL ending in the server-time path also recalibrates the clock before the usual
            // error check runs.
            if (requestUrl.EndsWith(ServerTimeUrlPath))
            {
                var timeNowUnix = DateTime.UtcNow.ToUnixTimestampMs();
                // Elapsed time is measured from lastSyncMs, so lastSyncMs must hold the request's
                // start time for this to be the round trip.
                var requestDurationMs = timeNowUnix - lastSyncMs;
                if (requestDurationMs < 0)
                {
                    requestDurationMs = 0;
                    this.LogDebug(PlotedClock_1);
                }

                // The slow-reply warning is skipped on the first sync, while timeOffset is still
                // zero.
                if (timeOffset != 0 && requestDurationMs > 800)
                {
                    this.LogWarn($"Abnormal server time server response, request duration: {requestDurationMs}ms");
                }

                // TimeNow is read in seconds and scaled to milliseconds; if it is missing or
                // unparsable, local time is used, which makes the offset roughly minus the request
                // duration.
                var clockResponseTime = response.TimeNow.ToDecimalInvariant()
                                        ?? (decimal)DateTime.UtcNow.ToUnixTimestamp();
                clockResponseTime *= 1000;
                // Example: local 10,500 ms, server TimeNow 10.2 s gives 10,200 ms, duration 100
                // ms, so offset = 10,500 − 10,200 − 100 = 200; the cast to int drops any fraction.
                timeOffset = (int)(timeNowUnix - clockResponseTime - requestDurationMs);

                this.LogInfo(ClockOffsetLogFormat, clockResponseTime, timeOffset, requestDurationMs);
                this.LogDebug($"Syncing local clock: coarse sync timestamp={timeNowUnix}, applied offset={lastSyncMs}-");
            }

            // A null RetCode also counts as non-zero here, so a reply without a code throws with
            // code -1 and RetMsg as its message.
            if (response.RetCode != 0)
            {
                this.LogError(ErrorResponseMessage_6, response.RetMsg, response.RetCode, requestUrl);
                // Known Bybit codes are replaced by the message from BybitErrors; unknown codes
                // keep the server's RetMsg.
                var message = response.RetCode.HasValue && BybitErrors.ApiErrorCodes.TryGetValue(response.RetCode.Value, out var internalMessage)
                    ? internalMessage
                    : response.RetMsg;
                throw new BybitRestApiException(message, response.RetCode ?? -1, requestUrl);
            }

            return response.Result;
        }

        private void ThrowIfInvalidResponse(string data, string socketUrl)
        {
            // The check is a case-sensitive substring test, so any payload containing "error"
            // anywhere, in a key or a value, throws.
            if (!data.Contains("error")) return;

            const string message = "Error in websocket response";
            const int code = -1;
            throw new BybitRestApiException(message, code, socketUrl);
        }

        public string WebsocketUrl
        {
            get => websocketUrl;
            set => websocketUrl = value;
        }

        public string WebsocketUrlUsdtPublic
        {
            get => websocketUrlUsdtPublic;
            set => websocketUrlUsdtPublic = value;
        }

        public string WebsocketUrlUsdtPrivate
        {
            get => websocketUrlUsdtPrivate;
            set => websocketUrlUsdtPrivate = value;
        }

        public string RestUrl
        {
            get => restUrl;
            set => restUrl = value;
        }

        public BybitDomLength DomLength
        {
            get => domLength2;
            set => domLength2 = value;
        }

        public string ApiKey
        {
            get => apiKey;
            set => apiKey = value;
        }

        public string Secret
        {
            get => secret;
            set => secret = value;
        }

        public bool TestMode
        {
            get => testMode;
            set => testMode = value;
        }

        public bool AlternateMainnet
        {
            get => alternateMainnet;
            set => alternateMainnet = value;
        }

        public string PortfolioName
        {
            get => portfolioName;
            set => portfolioName = value;
        }

        /// <summary>
        /// Values below 1000 are stored as zero: −5 becomes 0, 500 becomes 0, while 0 and 1000 are
        /// kept as given.
        /// </summary>
        public int RecvWindow
        {
            get => recvWindow;
            set
            {
                recvWindow = value;
                if (recvWindow < 0) recvWindow = 0;
                if (recvWindow > 0 && recvWindow < 1000) recvWindow = 0; // Recv window at least 1000
            }
        }

        public int MaxLeverage
        {
            get => maxLeverage;
            set => maxLeverage = value;
        }

        private void ApplyEndpoints()
        {
            // The test endpoints are fixed constants, and AlternateMainnet has no effect in test
            // mode.
            if (TestMode)
            {
                WebsocketUrl = WsUrlTest;
                WebsocketUrlUsdtPublic = WsUrlUsdtTest;
                WebsocketUrlUsdtPrivate = WsUsdtPrivateUrlTest;
                RestUrl = RestUrlTest;
            }
            else
            {
                // Mainnet URLs are built as protocol, then domain, then path, so switching
                // AlternateMainnet changes only the domain part.
                var mainnetDomain = AlternateMainnet ? BybitLegacy : MainnetDomain;
                WebsocketUrl = $"{WebsocketProtocol}{mainnetDomain}{WsMainnetUrl}";
                WebsocketUrlUsdtPublic = $"{WebsocketProtocol}{mainnetDomain}{WsUsdtPublicUrl}";
                WebsocketUrlUsdtPrivate = $"{WebsocketProtocol}{mainnetDomain}{WsUsdtPrivateUrl}";
                RestUrl = $"{RestProtocol}{mainnetDomain}{RestMainnetUrl}";
            }

            // ServicePointManager settings apply per host across the whole process, so this raises
            // the limit for every client that uses this REST host.
            ServicePointManager.FindServicePoint(new Uri(RestUrl)).ConnectionLimit = 16;
        }

        /// <summary>
        /// Returns the lowercase or uppercase hex form that ToHexString produces of HMAC-SHA256
        /// over the message, keyed with the secret's bytes.
        /// </summary>
        private static string ComputeSignature(string secret, string message)
        {
            using var hmacsha256 = new HMACSHA256(secret.ToBytes());
            return hmacsha256.ComputeHash(message.ToBytes()).ToHexString();
        }

        /// <summary>
        /// Capability flags read by the base connector: crypto only, stop orders and trading
        /// supported, no server-side OCO.
        /// </summary>
        public override bool IsSupportedServerOCO { get; } = false;
        public override bool IsSupportedStopOrders { get; } = true;
        public override bool IsSupportedTradingFunctions { get; } = true;

        public override bool IsSupportedRussianMarket { get; } = false;
        public override bool IsSupportedAmericanFutures { get; } = false;
        public override bool IsSupportedAmericanStocks { get; } = false;
        public override bool IsSupportedCrypto { get; } = true;

        public override bool IsSupportedMaxOrderCalculation { get; } = true;

        protected override ISecurityPositionManager CreatePositionManager(Position position)
            => new SecurityPositionManager(this, position)
            {
                CalculateOpenedPnL = true,
            };

        /// <summary>
        /// Minimum is always 1. Examples: MaxLeverage 0 with instrument cap 50 gives (1, 50);
        /// MaxLeverage 25 with cap 50 gives (1, 25); no cap and MaxLeverage 0 gives (1, 100).
        /// </summary>
        private (decimal minLeverage, decimal maxLeverage) GetLeverageRange(decimal? maxLeverage)
        {
            var connectorMaxLeverage = MaxLeverage > 0 ? MaxLeverage : defaultMaxLeverage;
            if (maxLeverage.HasValue)
            {
                connectorMaxLeverage = Math.Min(connectorMaxLeverage, maxLeverage.Value);
            }
            return (1m, connectorMaxLeverage);
        }

        /// <summary>
        /// Passing default means no instrument cap, so the range comes from MaxLeverage or the
        /// default of 100 alone.
        /// </summary>
        private BybitRiskInfo BuildRiskInfo()
        {
            var (minLeverage, maxLeverage) = GetLeverageRange(default);
            return new BybitRiskInfo
            {
                LeverageIncrement = leverageIncrement,
                LeverageRange = (minLeverage, maxLeverage),
                LeverageSections = SectionsHelper.GetSections(minLeverage, maxLeverage, leverageIncrement),
            };
        }

        /// <summary>
        /// Non-USDT codes lose their last three characters, e.g. "BTCUSD" gives "BTC"; USDT
        /// instruments map to the linear category. A code shorter than three characters makes
        /// Substring throw.
        /// </summary>
        private string GetBaseCurrency(string securityCode)
        {
            var category = securityCode;
            if (!IsUsdtInstrument(category))
                category = category.Substring(0, securityCode.Length - 3);
            else
                category = BybitCategories.Linear;

            return category;
        }

        /// <summary>
        /// Example: category "linear" with PortfolioName "Main" gives "linear-Main"; a blank or
        /// whitespace name leaves the category unchanged.
        /// </summary>
        private string AppendPortfolio(string category)
        {
            if (!string.IsNullOrWhiteSpace(PortfolioName)) category = category + "-" + PortfolioName;

            return category;
        }

        protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
        {
            // USDT instruments match by prefix, so portfolios whose IDs carry a "-name" suffix
            // from AppendPortfolio still match.
            if (IsUsdtInstrument(security.Code))
            {
                return Portfolios.Where(p => p.AccountID.StartsWith(BybitCategories.Linear));
            }

            // Other instruments match only the portfolio whose ID equals the first part of the
            // parsed symbol pair.
            var category = ParseSymbolPair(security.Code).Item1;
            return Portfolios.Where(p => p.AccountID == category);
        }

        protected override void OnDisconnect()
        {
            // The status is set to Disconnecting before the sockets start closing.
            connectionStatus = BybitConnectionStatus.Disconnecting;
            CloseConnectionsAsync(null);
        }

        protected override void OnSearchSecurities(string securityId)
        {
            // The single id fills both Id and Code and limits the search to crypto securities,
            // delegating to the filter overload.
            OnSearchSecurities(new SecurityFilter
            {
                Id = securityId,
                Code = securityId,
                Type = SecType.Crypto,
            });
        }
    }
}
