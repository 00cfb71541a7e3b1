/*
 * Connects the trading framework to a crypto exchange through signed REST calls and an
 * authenticated websocket. The constructor builds the HTTP client, two rate limiters and one
 * websocket whose events drive the connection state. When the socket connects,
 * WebsocketOnConnected sends the login and the orders and fills subscriptions, while market data
 * subscriptions come from ChangeSubscription. Exchange replies are mapped onto framework
 * securities, portfolios, positions and orders through the Process* methods. These methods share
 * _leverage, _initialMarginRate, _markets and _futuresSpecs, which feed order cost, buying power
 * and risk figures. Background loops poll stop orders and leverage until OnDisconnect cancels
 * their token sources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Dom;
using Newtonsoft.Json;
using BRARIVIA.Ftx.Common;
using BRARIVIA.Ftx.Messages;
using BRARIVIA.Ftx.Messages.RestMessages;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Network;
using TradeDirection = OBVENO.DataFeedsCore.TradeDirection;
namespace BRARIVIA.Ftx
{

	public partial class FtxConnector : AsyncConnector<string, string>
	{
		public const string ReferralCode = "OBVENO";

		/// <summary>
		/// Builds every collaborator once and wires the websocket events, so the same socket
		/// instance is reused across reconnects. The HTTP base address and the public limiter are
		/// taken from the default ApiSettings created here, so assigning ApiSettings later does not
		/// rebuild either of them.
		/// </summary>
		public FtxConnector()
		{
			_httpClient = new HttpClient();
			_domBuilder = new DomBuilder();
			_markets = new Dictionary<string, FtxMarket>();
			_logger = new BaseLoggerSource();
			_connectionStatus = FtxConnectionStatus.Offline;
			// Leverage starts at 1 and is replaced by the account value when RequestPositionInfo
			// succeeds.
			_leverage = 1;
			_securityTradingOptions = new FtxSecurityTradingOptions();
			ApiSettings = new FtxApiSettings();
			_futuresSpecs = new Dictionary<string, FtxFutureSpec>();
			// Стандартные значения плеча в Ftx
			_leverageSections = new[] { 1m, 2m, 3m, 5m, 10m, 20m };
			_jsonConverter = new FtxJsonConverter();

			// Делаем не оч большой таймаут, потому что переодически приходят сообщения о том, что соединение разорвано, и не восстанавливается
			// Пускай лучше контроллер переподключит нас, чем мы будем ожидать чего-то, что не произойдет
			HeartbeatTimeout = TimeSpan.FromSeconds(15);

			_httpClient.BaseAddress = new Uri(ApiSettings.BaseRestAddress);

			// Public requests are limited by the tier in ApiSettings, while private requests
			// always get the T6 limits, and both limiters report through OnLimitReached.
			_restLimiter = new FtxRateLimiter(FtxTiers.FtxTiersLimits[ApiSettings.Tier]);
			_privateRestLimiter = new FtxRateLimiter(FtxTiers.FtxTiersLimits[TierType.T6]);
			_restLimiter.SubscribeLimitReached(OnLimitReached);
			_privateRestLimiter.SubscribeLimitReached(OnLimitReached);
			// The handlers are attached only here, so every StartClient call on this instance
			// raises them again.
			_websocket = new ObvenoWebSocket(_logger);
			_websocket.Connected += WebsocketOnConnected;
			_websocket.Message += WebsocketOnMessage;
			_websocket.Error += WebSocketOnError;
			_websocket.Disconnected += WebsocketOnDisconnected;
		}

		public FtxApiSettings ApiSettings;

		#region Fields

		/// <summary>
		/// These bounds match the first and last entries of _leverageSections and are copied into
		/// every risk record as LeverageRange.
		/// </summary>
		private const decimal MinLeverage = 1;
		private const decimal MaxLeverage = 20;

		private readonly HttpClient _httpClient;

		private readonly DomBuilder _domBuilder;

		private readonly Dictionary<string, FtxMarket> _markets;

		private readonly FtxRateLimiter _restLimiter;
		private readonly FtxRateLimiter _privateRestLimiter;

		private readonly BaseLoggerSource _logger;

		private readonly ObvenoWebSocket _websocket;

		private FtxConnectionStatus _connectionStatus;

		private Exception _error;

		private decimal _leverage;

		private decimal? _feeRate;

		/// <summary>
		/// While this stays null, nullable arithmetic spreads the null: OnCalcOrderCost returns
		/// null, the isolated margin range collapses to (0, 0) and the collateral wallet's
		/// BalancePower becomes 0.
		/// </summary>
		private decimal? _initialMarginRate;

		public DateTime _lastPing;

		/// <summary>
		/// Holds the completion source of the latest StartWebsocketConnection call; each call
		/// replaces it.
		/// </summary>
		private TaskCompletionSource<ObvenoWebSocket> _websocketConnectionSource;

		/// <summary>
		/// Keyed by future name and filled by ProcessFuturesInfo; OnCalcOrderCost needs an entry
		/// before it can price a CFD order.
		/// </summary>
		Dictionary<string, FtxFutureSpec> _futuresSpecs;

		private readonly decimal[] _leverageSections;

		/// <summary>
		/// Специализированный класс для отдачи расчета комиссии торговли
		/// </summary>
		private readonly FtxSecurityTradingOptions _securityTradingOptions;

		/// <summary>
		/// Источник сигналов остановки задачи с частым обновлением стоп-ордеров
		/// </summary>
		private CancellationTokenSource _stopOrdersRefreshTokenSource;

		/// <summary>
		/// Источник сигналов остановки задачи с частым обновлением позиции и аккаунта
		/// </summary>
		private CancellationTokenSource _accountRefreshTokenSource;

		/// <summary>
		/// Источник сигналов остановки задачи с частым обновлением маржи по позиции
		/// </summary>
		private CancellationTokenSource _leverageRefreshTokenSource;

		private string _subaccountName;

		private readonly bool _supportsOco;
		private int _stopOrdersRefresh;
		private int _leverageRefresh;
		private string _portfolioName;
		private TierType _tier;
		private int _requestCounter;
		private readonly FtxJsonConverter _jsonConverter;
		#endregion

		#region Properties

		/// <summary>
		/// Опциональное поле для еще одного возможного префикса у имени портфеля составляющего
		/// </summary>
		public string SubaccountName
		{
			get => _subaccountName;
			set => _subaccountName = value;
		}

		public override bool IsSupportedMaxOrderCalculation => true;

		public override bool IsSupportedServerOCO => _supportsOco;

		public override bool IsSupportedStopOrders => true;

		public override bool IsSupportedTradingFunctions => true;

		public override bool IsSupportedRussianMarket => false;

		public override bool IsSupportedAmericanFutures => false;

		public override bool IsSupportedAmericanStocks => false;

		public override bool IsSupportedCrypto => true;

		/// <summary>
		/// Interval in minutes between stop order polls in RunStopOrdersRefreshAsync.
		/// </summary>
		public int StopOrdersRefresh
		{
			get => _stopOrdersRefresh;
			set => _stopOrdersRefresh = value;
		}

		/// <summary>
		/// Interval in minutes between account leverage polls in RunLeverageRefreshAsync.
		/// </summary>
		public int LeverageRefresh
		{
			get => _leverageRefresh;
			set => _leverageRefresh = value;
		}

		/// <summary>
		/// When set, account ids for wallets, positions and orders get the prefix PortfolioName
		/// plus an underscore, and RefreshPositionsRiskAsync keeps only portfolios that start with
		/// it.
		/// </summary>
		public string PortfolioName
		{
			get => _portfolioName;
			set => _portfolioName = value;
		}

		public TierType Tier
		{
			get => _tier;
			set => _tier = value;
		}

		#endregion

		#region Public methods


		#region Rest Api

		/// <summary>
		/// Signs GET requests over an empty body and other methods over the JSON body, then adds
		/// the key, the signature and the same timestamp that was signed; the server check needs
		/// that exact timestamp, which is why SignRequest returns both.
		/// </summary>
		private HttpRequestMessage CreateRequestMessage(HttpMethod method, string methodName, string jsonContent)
		{
			var msg = new HttpRequestMessage(method, methodName);

			var (timestamp, signature) = SignRequest(method, methodName, method == HttpMethod.Get ? string.Empty : jsonContent);

			msg.Headers.Add("FTX-KEY", ApiSettings.Key);
			msg.Headers.Add("FTX-SIGN", signature);
			msg.Headers.Add("FTX-TS", timestamp.ToString());

			return msg;
		}

		/// <summary>
		/// Sends the request, reads the body as text and deserializes it into T whatever the HTTP
		/// status is, so callers judge success from fields in the parsed reply. Any failure,
		/// whether network or JSON, is rethrown as HttpRequestException after switching back to the
		/// connector thread. A successful reply returns on a pool thread because of
		/// ConfigureAwait(false), so callers switch threads themselves before touching connector
		/// state.
		/// </summary>
		private async Task<T> SendMessageAsync<T>(HttpMethod method, string methodName, bool isPrivate, string jsonContent = null)
		{
			var msg = isPrivate ? CreateRequestMessage(method, methodName, jsonContent) : new HttpRequestMessage(method, methodName);

			// The body is attached whenever JSON is given, but for a private GET the signature was
			// computed over an empty string.
			if (jsonContent != null)
			{
				// Никак не можем сразу отправить Json, без StreamContent
				msg.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
			}

			// The subaccount header is added to public requests too, not only to signed ones.
			if (!string.IsNullOrEmpty(SubaccountName))
				msg.Headers.Add("FTX-SUBACCOUNT", SubaccountName);

			var uri = msg.RequestUri.ToString();
			LoggerHelper.LogDebug(this, "Rest: Message {0} {1}", method.ToString(), uri);

			try
			{

				var sw = Stopwatch.StartNew();

				var responseMessage = await _httpClient.SendAsync(msg).ConfigureAwait(false);

				sw.Stop();

				var content = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);

				LoggerHelper.LogDebug(this, "Rest: Received response from {0}, method: {1}, Content: {2}, Time elapsed: {3}ms", method.ToString(), uri, content, sw.ElapsedMilliseconds);

				// UTC handling keeps parsed times comparable with the UTC times used elsewhere,
				// such as ToUniversalTime in ProcessOrderStateResponse.
				var data = JsonConvert.DeserializeObject<T>(content, new JsonSerializerSettings
				{
					DateTimeZoneHandling = DateTimeZoneHandling.Utc
				});

				LoggerHelper.LogDebug(this, "Rest:  Parsed data {0}", data);

				return data;
			}
			catch (Exception ex)
			{
				await SwitchToConnectorThreadAsync();

				throw new HttpRequestException("Rest request failed: " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Builds the signed text as timestamp in milliseconds, upper-case method, a slash plus
		/// methodName, then the body. For a GET of methodName "account" it is the timestamp digits
		/// followed by "GET/account". The path signed is the relative method name, not the full URI
		/// that BaseAddress produces.
		/// </summary>
		private (long, string) SignRequest(HttpMethod method, string methodName, string jsonContent)
		{
			var timestamp = DateTime.UtcNow.ToUnixTimestampMs();

			var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ApiSettings.Secret));

			var methodForHash = "/" + methodName;
			var message = $"{timestamp}{method.ToString().ToUpper()}{methodForHash}{jsonContent}";
			// BitConverter gives dash-separated upper-case hex; the dashes are removed here and
			// the text is lower-cased on return.
			var hashedMessage = BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(message))).Replace("-", string.Empty);
			return (timestamp, hashedMessage.ToLower());
		}

		#endregion
		/// <summary>
		/// Returns (null, null) when the position has no risk data. Worked example with volume 2,
		/// average price 100, leverage 5 and _initialMarginRate 0.1: the long term is
		/// 2*100*(1-1/5)*0.1 = 16; a short of -2 would use (1+1/5) and give 24. With Margin 50 and
		/// InitialMargin 40, the lower value is (200-50)-16 = 134 and the upper value is (50-40)-16
		/// = -6, clamped to 0, so the result is (134, 0). A flat position leaves the term null, and
		/// both values fall back to 0.
		/// </summary>
		public override (decimal?, decimal?) CalcIsolatedMarginChangeRange(Position position)
		{
			const int minLeverage = 1;
			if (position.Risk == null)
			{
				return (null, null);
			}

			decimal? maxMarginChange;
			if (position.Volume > 0)
			{
				maxMarginChange = (Math.Abs(position.Volume) * position.AveragePrice * (minLeverage - minLeverage / position.Risk.Leverage)) * _initialMarginRate;
			}
			else if (position.Volume < 0)
			{
				maxMarginChange = (Math.Abs(position.Volume) * position.AveragePrice * (minLeverage + minLeverage / position.Risk.Leverage)) * _initialMarginRate;
			}
			else
			{
				maxMarginChange = null;
			}

			const decimal minMarginChange = 0;
			var minPossibleMarginChange = (Math.Abs(position.Volume) * position.AveragePrice - position.Risk.Margin) - maxMarginChange;
			var maxPossibleMarginChange = (position.Risk.Margin - position.Risk.InitialMargin) - maxMarginChange;

			return (Math.Max(minMarginChange, minPossibleMarginChange ?? 0), Math.Max(minMarginChange, maxPossibleMarginChange ?? 0));
		}

		#endregion

		#region Private methods


		/// <summary>
		/// One shared options object serves every security, so fee logic cannot vary per instrument
		/// here.
		/// </summary>
		protected override ISecurityTradingOptions OnGetSecurityTradingOptions(Security security)
		{
			return _securityTradingOptions;
		}

		protected override ISecurityPositionManager CreatePositionManager(Position position)
		{
			var manager = new SecurityPositionManager(this, position) { CalculateOpenedPnL = true };

			return manager;
		}

		/// <summary>
		/// Pings go over the websocket only while it is connected; otherwise the heartbeat is
		/// silently skipped.
		/// </summary>
		protected override void OnSendHeartbeat()
		{
			if (!_websocket.IsConnected)
				return;

			SendMessage(new FtxWsRequest
			{
				Operation = "ping"
			},
			_websocket);
		}

		/// <summary>
		/// Returns null for a CFD without a future spec, for a security whose Parent is not an
		/// FtxMarket, or when no price is known. Example with price 100, volume 4, _leverage 10,
		/// ImfFactor 0.01, MmfWeight 1 and _initialMarginRate 0.001: the notional is 400,
		/// leverageRate is 0.1 and imfRate is 0.01*sqrt(4)*1 = 0.02, so the cost is 400*0.1*1.001 =
		/// 40.04. A spot order of the same size costs 400*1.001 = 400.4.
		/// </summary>
		protected override decimal? OnCalcOrderCost(OrderTypes orderType, Position position, OrderDirections direction, decimal? limitPrice, decimal volume, out object detailing, bool giveDetailing = false)
		{
			const int feeBase = 1;
			detailing = null;
			var secType = position.Security.Type;

			// Only CFDs need a spec, so a spot security without one passes this check.
			if (!_futuresSpecs.TryGetValue(position.Security.Code, out var futureSpec) && secType == SecType.CFD)
				return null;

			if (position.Security.Parent is not FtxMarket)
				return null;

			var price = limitPrice ?? position.Security.GetMarketPrice().GetValueOrDefault();

			if (price == 0)
				return null;

			// The initial margin uses the position's own leverage, or 1 when there is no risk data
			// yet, and it only feeds the optional detailing.
			var leverage = position.Risk?.Leverage ?? 1;
			var initialMargin = FtxExtensions.InitialMargin(price, volume, leverage);

			if (giveDetailing)
			{
				detailing = new FtxOrderDetails { InitialMargin = position.Security.ToQuoteMoney(initialMargin) };
			}

			var notional = price * volume;

			if (secType == SecType.CFD)
			{
				var leverageRate = 1 / _leverage;
				var imfRate = futureSpec.ImfFactor * (decimal)Math.Sqrt((double)volume) * futureSpec.MmfWeight;
				return notional * Math.Max(leverageRate, imfRate) * (feeBase + _initialMarginRate);
			}

			return notional * (feeBase + _initialMarginRate);
		}

		/// <summary>
		/// The returned task completes before any request is sent, because ChangeSubscription is
		/// async void and first waits for the connector queue.
		/// </summary>
		protected override Task OnSubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
		{
			ChangeSubscription(security, subscriptionTypes, true);
			return Task.CompletedTask;
		}

		protected override Task OnUnsubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
		{
			ChangeSubscription(security, subscriptionTypes, false);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Stop and StopLimit orders become trigger orders; Limit and Market orders become plain
		/// orders, and any other type throws. Extended options must match the branch, conditional
		/// flags for trigger orders and plain flags for the others; null means no flags. Size is
		/// QuantityToFill, or Unfilled when QuantityToFill is zero. For trigger orders
		/// RetryUntilFilled defaults to true but applies only to Stop, and OrderPrice is sent only
		/// for StopLimit.
		/// </summary>
		protected override async Task OnRegisterOrderAsync(Order order)
		{
			string json;

			if (order.Type == OrderTypes.Stop || order.Type == OrderTypes.StopLimit)
			{
				var reduceOnly = order.ExtendedOptions switch
				{
					FtxConditionalMarketOrderFlags marketFlags => marketFlags.ReduceOnly,
					FtxConditionalLimitOrderFlags limitFlags => limitFlags.ReduceOnly,
					null => false,
					_ => throw new ArgumentOutOfRangeException("ExtendedOptions")
				};

				var retry = true;
				if (order.ExtendedOptions is FtxConditionalMarketOrderFlags conditionalFlags)
					retry = conditionalFlags.Retry;

				var triggerOrder = new FtxPostTriggerOrder
				{
					Side = order.Direction switch
					{
						OrderDirections.Buy => "buy",
						OrderDirections.Sell => "sell",
						_ => throw new ArgumentOutOfRangeException("Direction")
					},
					TriggerPrice = order.TriggerPrice,
					OrderPrice = order.Type == OrderTypes.StopLimit ? order.Price : (decimal?)null,
					Market = order.Security.Code,
					Size = order.QuantityToFill == 0 ? order.Unfilled : order.QuantityToFill,
					ReduceOnly = reduceOnly,
					RetryUntilFilled = order.Type != OrderTypes.StopLimit & retry,
					Type = order.Type is OrderTypes.Stop or OrderTypes.StopLimit
						? "stop"
						: throw new ArgumentOutOfRangeException("type")
				};

				json = JsonConvert.SerializeObject(triggerOrder);
			}
			else
			{
				var reduceOnly = order.ExtendedOptions switch
				{
					FtxMarketOrderFlags marketFlags => marketFlags.ReduceOnly,
					FtxLimitOrderFlags limitFlags => limitFlags.ReduceOnly,
					null => false,
					_ => throw new ArgumentOutOfRangeException("ExtendedOptions")
				};

				var postOnly = false;
				if (order.ExtendedOptions is FtxLimitOrderFlags limitOrderFlags)
					postOnly = limitOrderFlags.PostOnly;

				// A zero price is sent as null, which is what a market order needs. Ioc and
				// PostOnly are forced off for market orders, and ClientId carries the local ExtId
				// so that GetOrderExtId can match exchange updates back to this order.
				var postOrder = new FtxPostOrder
				{
					Side = order.Direction switch
					{
						OrderDirections.Buy => "buy",
						OrderDirections.Sell => "sell",
						_ => throw new ArgumentOutOfRangeException("Direction")
					},
					Price = order.Price == 0 ? null : order.Price,
					Market = order.Security.Code,
					Size = order.QuantityToFill == 0 ? order.Unfilled : order.QuantityToFill,
					ReduceOnly = reduceOnly,
					Ioc = order.Type != OrderTypes.Market && order.TimeInForce == TimeInForce.IOC,
					PostOnly = order.Type != OrderTypes.Market & postOnly,
					Type = order.Type switch
					{
						OrderTypes.Limit => "limit",
						OrderTypes.Market => "market",
						_ => throw new ArgumentOutOfRangeException("type")
					},
					ClientId = order.ExtId.ToString()
				};

				json = JsonConvert.SerializeObject(postOrder);
			}

			// Both flags go to the send helpers: retry is derived from the market code, and large
			// orders are those at or above the market's LargeOrderThreshold.
			var retryUntilFilled = IsRetryMarket(order.Security.Code);
			var isLargeOrder = order.QuantityToFill >= ((FtxMarket)order.Security.Parent).LargeOrderThreshold;

			await SwitchToConnectorThreadAsync();

			object response;
			// This choice of endpoint must match the JSON built above, since both follow the stop
			// order type.
			if (order.IsStopOrder())
				response = await SendPostTriggerOrderAsync(json, retryUntilFilled, isLargeOrder);
			else
				response = await SendPostOrderAsync(json, retryUntilFilled, isLargeOrder);

			// A plain order only has its failure handled here, and its state is not updated from
			// this reply. A trigger order's state is applied right away through
			// ProcessOrderStateResponse, with the known ExtId passed because trigger orders carry
			// no client id.
			switch (response)
			{
				case FtxPostOrderResponse orderResponse:
					if (!orderResponse.Success)
					{
						LoggerHelper.LogError(this, "Order placement failed: {0}, order: {1}", orderResponse.Error, order);
						throw new FtxOrderPlaceException("Order placement failed: " + orderResponse.Error, order);
					}

					break;
				case FtxPostTriggerOrderResponse triggerResponse:
					if (!triggerResponse.Success)
					{
						LoggerHelper.LogError(this, "Order placement failed: {0}, order: {1}", triggerResponse.Error, order);
						throw new FtxOrderPlaceException("Order placement failed: " + triggerResponse.Error, order);
					}

					ProcessOrderStateResponse(triggerResponse.TriggerOrder, order.ExtId);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Cancels by exchange id on the endpoint chosen by order kind. On success only stop orders
		/// are marked Done here. On failure, an "Order already closed" error counts as Done and
		/// anything else marks the order Failed.
		/// </summary>
		protected override async Task OnCancelOrderAsync(Order order, long extId)
		{
			var code = order.Security.Code;
			var isLargeOrder = order.QuantityToFill >= ((FtxMarket)order.Security.Parent).LargeOrderThreshold;

			var response = await SendDeleteOrder("/" + order.Id, order.IsStopOrder(), IsRetryMarket(code), isLargeOrder);

			await SwitchToConnectorThreadAsync();

			if (response.Success)
			{
				if (order.IsStopOrder())
					ProcessOrderCancelResult(order, false);
			}
			else
			{
				ProcessOrderCancelResult(order, !response.Error.Contains("Order already closed"));
			}
		}

		/// <summary>
		/// All three refresh token sources are expected to exist when this runs, since each is
		/// cancelled unconditionally.
		/// </summary>
		protected override void OnDisconnect()
		{
			_connectionStatus = FtxConnectionStatus.Disconnecting;
			_websocket.Stop();
			_accountRefreshTokenSource.Cancel();
			_stopOrdersRefreshTokenSource.Cancel();
			_leverageRefreshTokenSource.Cancel();
		}

		/// <summary>
		/// Waiting for the connector queue lets security updates that are already queued land
		/// before the filter runs; an empty result is reported as an error.
		/// </summary>
		protected override async Task OnSearchSecuritiesAsync(SecurityFilter filter)
		{
			await WaitConnectorQueueAsync();

			var securities = Securities.Filter(filter, true, true, true).CastToArray();
			var error = securities.Length == 0 ? new Exception("Securities not found") : null;

			RaiseSearchSecuritiesResult(filter, error, securities);
		}

		/// <summary>
		/// A search by code is limited to CFD securities.
		/// </summary>
		protected override void OnSearchSecurities(string securityId)
		{
			var filter = new SecurityFilter
			{
				Code = securityId,
				Type = SecType.CFD
			};

			OnSearchSecurities(filter);
		}

		/// <summary>
		/// Futures use the collateral portfolio, whose id ends with SubaccountName plus an
		/// underscore, or with "empty" when there is no subaccount. Spot uses the wallet of the
		/// quote currency; for example subaccount "sub" and quote "USD" match ids ending in
		/// "sub_USD". EndsWith lets the optional PortfolioName prefix pass, and these ids match the
		/// names built in ProcessWalletsBalances and ProcessPositionInformationResponse.
		/// </summary>
		protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
		{
			if (security.Type == SecType.CFD)
			{
				var suffix = string.IsNullOrEmpty(SubaccountName) ? "empty" : SubaccountName + "_";
				return Portfolios.Where(p => p.AccountID.EndsWith(suffix));
			}

			var name = !string.IsNullOrEmpty(SubaccountName)
				? SubaccountName + "_" + (security.QuoteCurrency ?? "empty")
				: security.QuoteCurrency ?? "empty";

			return Portfolios.Where(p => p.AccountID.EndsWith(name));
		}

		/// <summary>
		/// Skips all work while the key is null or still the default from FtxApiSettings. For each
		/// security with market data, every matching portfolio gets a position update: spot
		/// positions are set to volume 0, and futures receive cross-margin risk data carrying the
		/// current _leverage.
		/// </summary>
		private async Task RefreshPositionsRiskAsync()
		{
			var key = ApiSettings.Key;

			if (key == "Empty id" || key == null)
				return;

			await SwitchToConnectorThreadAsync();

			foreach (var security in Securities)
			{
				if (security.Parent == null)
					continue;

				var portfolios = GetPortfolios(security);

				if (!string.IsNullOrEmpty(PortfolioName))
					portfolios = portfolios.Where(p => p.AccountID.StartsWith(PortfolioName + "_"));

				foreach (var portfolio in portfolios)
				{
					ProcessPosition(portfolio.AccountID, security.Code, (b, manager) =>
					{
						if (security.Type == SecType.Forex)
							return manager.Update(0, null, null, null, null, null, null);

						var riskInfo = (FtxRiskInfo)manager.Position.Risk ?? CreateRiskInfo();

						riskInfo = riskInfo with
						{
							Leverage = _leverage,
							LeverageRange = (MinLeverage, MaxLeverage),
							IsIsolated = false
						};

						return manager.Update(null, null, null, null, null, null, riskInfo);
					});
				}
			}
		}

		/// <summary>
		/// The wallet whose coin is "empty", the same name futures use as quote currency, is
		/// treated as collateral. For it available equals Free, power is
		/// Free*_leverage*(1-_initialMarginRate) and blocked margin is Total-Free. Example: Total
		/// 1000, Free 800, leverage 5 and rate 0.02 give available 800, power 3920 and blocked 200.
		/// Other coins report Total as available, with zero power and zero blocked margin.
		/// </summary>
		private void ProcessWalletsBalances(FtxWalletInfo[] walletInfos)
		{
			foreach (var jToken in walletInfos)
			{
				var walletInfo = jToken;
				var name = string.IsNullOrEmpty(PortfolioName)
					? FixObvenoFtxCode(walletInfo.Coin)
					: PortfolioName + "_" + FixObvenoFtxCode(walletInfo.Coin);
				ProcessPortfolio(name, name, x =>
				{
					x.Balance = walletInfo.Total.GetValueOrDefault();

					var available = walletInfo.Coin == "empty"
						? walletInfo.Free.GetValueOrDefault()
						: walletInfo.Total.GetValueOrDefault();

					x.BalanceAvailable = available;
					x.BalancePower = walletInfo.Coin == "empty"
						? available * _leverage * (1 - _initialMarginRate).GetValueOrDefault()
						: 0;
					x.BlockedMargin = walletInfo.Coin == "empty"
						? (walletInfo.Total - walletInfo.Free).GetValueOrDefault()
						: 0;
					x.Leverage = _leverage;
				});
			}
		}

		/// <summary>
		/// Used here with coin names; a blank or whitespace subaccount leaves the name unchanged,
		/// and otherwise the subaccount and an underscore are put in front.
		/// </summary>
		private string FixObvenoFtxCode(string orderId)
		{
			if (string.IsNullOrWhiteSpace(SubaccountName))
				return orderId;

			var groupName = SubaccountName + "_" + orderId;
			return groupName;
		}

		/// <summary>
		/// Обработка данных о позиции пришедшей при запросе /positions
		/// </summary>
		/// <param name="position">Данные о позиции</param>
		/// <param name="funding">Фандинг по позиции</param>
		private void ProcessPositionInformationResponse(FtxPosition position, decimal funding = 0m)
		{
			var name = string.IsNullOrEmpty(SubaccountName) ? "empty" : SubaccountName + "_";
			if (!string.IsNullOrEmpty(PortfolioName))
				name = PortfolioName + "_" + name;

			ProcessPosition(name, position.Future, (b, securityPositionManager) =>
			{
				var volume = position.NetSize;
				var priceOpen = position.RecentAverageOpenPrice;

				var riskInfo = (FtxRiskInfo)securityPositionManager.Position.Risk ?? CreateRiskInfo();

				riskInfo = riskInfo with
				{
					Leverage = _leverage,
					IsIsolated = false,
					LeverageRange = (MinLeverage, MaxLeverage),
					LeverageSections = _leverageSections,
					LiquidationPrice = position.EstimatedLiquidationPrice,
					Margin = position.CollateralUsed,
					MaintenanceMargin = position.MaintenanceMarginRequirement,
					InitialMargin = position.InitialMarginRequirement
				};

				securityPositionManager.Position.Parent = position;

				var result = securityPositionManager.Update(volume, priceOpen, position.RecentPnl, null, funding, null,
					riskInfo);
				return result;
			});
		}

		/// <summary>
		/// Default risk data used when a position has none yet, so the later with-expressions
		/// always have a base record to copy.
		/// </summary>
		private FtxRiskInfo CreateRiskInfo()
		{
			return new FtxRiskInfo
			{
				LeverageIncrement = 1,
				LeverageRange = (MinLeverage, MaxLeverage),
				LeverageSections = _leverageSections
			};
		}

		/// <summary>
		/// Получение информации об всех позициях с аккаунта
		/// </summary>
		private async Task RequestPositionInfo()
		{
			var response = await SendGetAccountInfoAsync();

			if (response.Success)
			{
				_leverage = response.Info.Leverage;

				foreach (var position in Positions.Where(t => t.Security.Type == SecType.CFD))
				{
					ProcessPosition(position.Portfolio.AccountID, position.Security.Code, (b, manager) =>
					{
						var riskInfo = (FtxRiskInfo)manager.Position.Risk ?? CreateRiskInfo();
						riskInfo = riskInfo with { Leverage = _leverage };
						return manager.Update(null, null, null, null, null, null, riskInfo);
					});
				}

				foreach (var portfolio in Portfolios)
				{
					ProcessPortfolio(portfolio.AccountID, portfolio.AccountID, p => p.Leverage = _leverage);
				}
			}
			else
			{
				LoggerHelper.LogError(this, "Error happened while getting positions {0}", response.Error);
			}
		}

		/// <summary>
		/// Each pass waits first and then polls, so the first poll comes one interval after start.
		/// Cancelling the token ends the loop quietly through TaskCanceledException; any other
		/// error is logged and rethrown as OperationCanceledException.
		/// </summary>
		private async Task RunStopOrdersRefreshAsync()
		{
			try
			{
				while (!_stopOrdersRefreshTokenSource.Token.IsCancellationRequested)
				{
					await Task.Delay(TimeSpan.FromMinutes(StopOrdersRefresh), _stopOrdersRefreshTokenSource.Token);
					await RequestStopOrders();
				}
			}
			catch (TaskCanceledException ex)
			{
				LoggerHelper.LogInfo(this, "Stop orders refresh stopped: {0}", ex.Message);
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "Error happened while refreshing stop orders {0}", ex.Message);
				throw new OperationCanceledException(ex.Message, ex);
			}
		}

		/// <summary>
		/// Same loop shape as the stop order refresh, but it re-reads the account leverage through
		/// RequestPositionInfo.
		/// </summary>
		private async Task RunLeverageRefreshAsync()
		{
			try
			{
				while (!_leverageRefreshTokenSource.Token.IsCancellationRequested)
				{
					await Task.Delay(TimeSpan.FromMinutes(LeverageRefresh), _leverageRefreshTokenSource.Token);
					await RequestPositionInfo();
				}
			}
			catch (TaskCanceledException ex)
			{
				LoggerHelper.LogInfo(this, "Leverage refresh stopped: {0}", ex.Message);
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "Error happened while refreshing leverage {0}", ex.Message);
				throw new OperationCanceledException(ex.Message, ex);
			}
		}

		/// <summary>
		/// True only for dashed codes containing PERP or MOVE; for example "ABC-PERP" is true and
		/// "ABC/USD" is false.
		/// </summary>
		private bool IsRetryMarket(string code)
		{
			return (code.Contains("PERP") || code.Contains("MOVE")) && code.Contains("-");
		}

		/// <summary>
		/// Sends one websocket request per flag set in subscriptionTypes. An unsupported flag
		/// throws after the requests for earlier flags have already been sent.
		/// </summary>
		private async void ChangeSubscription(Security security, SubscriptionType subscriptionTypes, bool subscribe)
		{
			await WaitConnectorQueueAsync();

			foreach (var subscriptionType in subscriptionTypes.GetFlags())
			{
				switch (subscriptionType)
				{
					case SubscriptionType.Ticks:
						SendMessage(new FtxTickSubscriptionRequest(subscribe) { Channel = "trades", Market = security.Code }, _websocket);
						break;
					case SubscriptionType.BestBidAsk:
						SendMessage(new FtxTickSubscriptionRequest(subscribe) { Channel = "ticker", Market = security.Code }, _websocket);
						break;
					case SubscriptionType.MarketDepth:
						SendMessage(new FtxTickSubscriptionRequest(subscribe) { Channel = "orderbook", Market = security.Code }, _websocket);
						break;
					default:
						LoggerHelper.LogError(this, "Unsupported subscription type {0}", subscriptionType);
						throw new ArgumentOutOfRangeException("subscriptionType", subscriptionType, "Unsupported subscription type");
				}
			}
		}

		private void ValidateApiSettings(FtxApiSettings settings)
		{
			if (settings.Key.IsNullOrEmpty())
				throw new ArgumentNullException("Empty id");

			if (settings.Secret.IsNullOrEmpty())
				throw new ArgumentNullException("Empty secret key");
		}

		/// <summary>
		/// A synchronous StartClient failure faults the returned task at once; otherwise the task
		/// completes only when _websocketConnectionSource is completed.
		/// </summary>
		private Task<ObvenoWebSocket> StartWebsocketConnection(string name, bool isPrivate)
		{
			if (string.IsNullOrWhiteSpace(ApiSettings.Key))
			{
				throw new ArgumentNullException("Empty id");
			}

			if (string.IsNullOrWhiteSpace(ApiSettings.Secret))
			{
				throw new ArgumentNullException("Empty secret key");
			}

			var connectionSource = new TaskCompletionSource<ObvenoWebSocket>();

			try
			{
				_websocketConnectionSource = connectionSource;
				_websocket.StartClient(ApiSettings.BaseWebsocketAddress, null);
				return connectionSource.Task;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "Error happened while starting websocket", ex, true);
				connectionSource.SetException(ex);
			}

			return connectionSource.Task;
		}

		/// <summary>
		/// The Offline guard makes repeated disconnect events act once per online period.
		/// wasWorking tells OnDisconnected whether a working session was lost. A stored socket
		/// error is raised once and then cleared. Only the account refresh loop is cancelled here.
		/// </summary>
		private async void HandleWebsocketDisconnection()
		{
			if (_connectionStatus == FtxConnectionStatus.Offline)
				return;

			var wasWorking = _connectionStatus == FtxConnectionStatus.Working;
			_connectionStatus = FtxConnectionStatus.Offline;

			await SwitchToConnectorThreadAsync();

			if (_error != null)
			{
				RaiseError(_error);
				_error = null;
			}

			_accountRefreshTokenSource.Cancel();
			OnDisconnected(wasWorking);
		}

		/// <summary>
		/// The hex hash of the socket instance is used as a prefix so log lines from different
		/// sockets can be told apart.
		/// </summary>
		private void LogWebsocketDebug(ObvenoWebSocket websocket, string message)
		{
			LoggerHelper.LogDebug(this, $"{websocket?.GetHashCode():X}: {message}");
		}

		private void LogWebsocketDebug(ObvenoWebSocket websocket, string message, object[] args)
		{
			LoggerHelper.LogDebug(this, $"{websocket?.GetHashCode():X}: {message}", args);
		}

		private void LogWebsocketInfo(ObvenoWebSocket websocket, string message)
		{
			LoggerHelper.LogInfo(this, $"{websocket?.GetHashCode():X}: {message}");
		}

		/// <summary>
		/// Unlike the other helpers, this one drops the prefix when there is no socket instead of
		/// printing an empty one.
		/// </summary>
		private void LogWebsocketWarn(ObvenoWebSocket websocket, string message)
		{
			var text = websocket != null
				? $"{websocket?.GetHashCode():X}: {message}"
				: message ?? string.Empty;

			LoggerHelper.LogWarn(this, text);
		}

		private void LogWebsocketError(ObvenoWebSocket websocket, string message, Exception exception)
		{
			LoggerHelper.LogError(this, $"{websocket?.GetHashCode():X}: {message}", exception, true);
		}

		/// <summary>
		/// The exchange order id is turned into the local ExtId, so the fill attaches to the order
		/// this connector placed or to a synthetic id.
		/// </summary>
		private void ProcessMyTradeResponse(FtxTradeResponse response)
		{
			var trade = response.Trade;
			var orderExtId = GetOrderExtId(trade.OrderId, trade.Market);

			ProcessMyTrade(orderExtId, trade.TradeId.ToString(), myTrade =>
			{
				myTrade.Price = trade.Price;
				myTrade.Time = trade.Time;
				myTrade.Volume = trade.Size;
				myTrade.Commission = trade.Fee;
				myTrade.CommissionCurrency = trade.FeeCurrency;
			});
		}

		/// <summary>
		/// TryAdd keeps the first spec seen for each name, so later batches do not replace it.
		/// </summary>
		private void ProcessFuturesInfo(FutureInfo[] futures)
		{
			foreach (var future in futures)
			{
				_futuresSpecs.TryAdd(future.Name, new FtxFutureSpec
				{
					ImfFactor = future.ImfFactor,
					ImfWeight = future.ImfWeight,
					MmfWeight = future.MmfWeight
				});
			}
		}

		/// <summary>
		/// Rebuilds _markets from scratch, so a duplicate name within one batch makes Add throw.
		/// Identity fields are set only for new securities, while tick, lot and price fields
		/// refresh every time. LotMaxSize is 999 size increments, for example 0.999 for an
		/// increment of 0.001. Futures get QuoteCurrency "empty" so they map to the collateral
		/// portfolio.
		/// </summary>
		private void ProcessMarkets(IEnumerable<FtxMarket> markets)
		{
			_markets.Clear();

			foreach (var market in markets)
			{
				var isSpot = market.Type == "spot";

				ProcessSecurity(market.Name, market.Name + "@" + (isSpot ? "FTX" : "FTX Futures"), market, (m, isNew, security) =>
				{
					if (isNew)
					{
						security.Code = market.Name;
						security.Instrument = market.Name;
						security.Exchange = isSpot ? "FTX" : "FTX Futures";
						security.Type = isSpot ? SecType.Forex : SecType.CFD;
					}

					security.TickSize = market.PriceIncrement;
					security.LotMaxSize = market.SizeIncrement * 999;
					security.LotMinSize = market.MinProvideSize;
					security.LotSize = market.SizeIncrement;
					security.TickCost = market.PriceIncrement;
					security.BaseCurrency = isSpot ? market.BaseCurrency : market.Underlying;
					security.QuoteCurrency = isSpot ? market.QuoteCurrency : "empty";
					security.LastTradePrice = market.Price;
					security.Parent = market;
				});

				_markets.Add(market.Name, market);
			}
		}

		/// <summary>
		/// An unknown side throws, and the rest of the batch is then skipped.
		/// </summary>
		private void ProcessTrades(FtxTradesResponse response)
		{
			var market = response.Market;

			foreach (var trade in response.Data)
			{
				var time = trade.Time.ToUniversalTime();

				var direction = trade.Side switch
				{
					"buy" => TradeDirection.Buy,
					"sell" => TradeDirection.Sell,
					_ => throw new ArgumentOutOfRangeException("Unknown trade side " + trade.Side)
				};

				ProcessTick(market, trade.Id, time, direction, trade.Price, trade.Size, string.Empty, 0);
			}
		}

		/// <summary>
		/// Asks and bids go through the tracker, so only real changes are published, each stamped
		/// with the resolved security. Best bid and best ask are sent only when the tracker reports
		/// a new one.
		/// </summary>
		private void ProcessDom(FtxDomResponse response)
		{
			var tracker = _domBuilder.BeginChanges(response.Market);

			var depths = ToMarketDepths(response.Data.Asks, MarketDataType.Ask);
			depths.AddRange(ToMarketDepths(response.Data.Bids, MarketDataType.Bid));

			foreach (var depth in depths)
				tracker.TrackChange(depth);

			var changes = tracker.GetChanges();

			ProcessMarketDepths(response.Market, security =>
			{
				foreach (var change in changes)
					change.Security = security;

				return changes;
			});

			if (tracker.NewBestBid != null)
				ProcessBestBidAsk(response.Market, tracker.NewBestBid);

			if (tracker.NewBestAsk != null)
				ProcessBestBidAsk(response.Market, tracker.NewBestAsk);
		}

		/// <summary>
		/// Each side is published only when its price is present; a missing size becomes 0.
		/// </summary>
		private void ProcessBidAsk(string market, FtxBidAsk bidAsk)
		{
			if (bidAsk.Bid.HasValue)
			{
				ProcessBestBidAsk(market, new MarketDepth
				{
					Type = MarketDataType.Bid,
					Price = bidAsk.Bid.GetValueOrDefault(),
					Volume = bidAsk.BidSize.GetValueOrDefault()
				});
			}

			if (bidAsk.Ask.HasValue)
			{
				ProcessBestBidAsk(market, new MarketDepth
				{
					Type = MarketDataType.Ask,
					Price = bidAsk.Ask.GetValueOrDefault(),
					Volume = bidAsk.AskSize.GetValueOrDefault()
				});
			}
		}

		/// <summary>
		/// Each level is read as [price, size]; the time is the moment of receipt, not an exchange
		/// time.
		/// </summary>
		private List<MarketDepth> ToMarketDepths(decimal[][] levels, MarketDataType type)
		{
			return levels
				.Select(level => new MarketDepth
				{
					Price = level[0],
					Type = type,
					Volume = level[1],
					Time = DateTime.UtcNow
				})
				.ToList();
		}

		/// <summary>
		/// The last local order with this exchange id wins. Without a match, a synthetic id is
		/// built from the hash of id plus market, which repeats for the same inputs within one
		/// process.
		/// </summary>
		private long GetOrderExtId(long orderId, string market)
		{
			var order = Orders.LastOrDefault(o => o.Id == orderId.ToString());

			if (order == null)
				return Math.Abs((orderId.ToString() + market).GetHashCode());

			return order.ExtId;
		}

		private void ProcessOrderCancelResult(Order order, bool isFailed)
		{
			ProcessOrder(order.AccountID, order.Security.Code, order.ExtId, (b, o) =>
			{
				o.State = isFailed ? OrderStates.Failed : OrderStates.Done;
			});
		}

		/// <summary>
		/// The account id uses the rules of OnGetPortfolios, falling back to "empty" when no spot
		/// portfolio exists. Plain orders resolve ExtId from their client id; trigger orders use
		/// the given extId or a lookup by exchange id. An order without a client id starts a stop
		/// order refresh, and a closed plain order starts a wallet balance refresh. Both calls are
		/// fire-and-forget. Statuses new or open become Active; closed, cancelled or triggered
		/// become Done; anything else throws.
		/// </summary>
		private void ProcessOrderStateResponse(BaseFtxOrder response, long? extId)
		{
			var code = response.Market;
			var security = GetSecurity(code);

			string accountId;
			if (security.Type == SecType.Forex)
				accountId = GetPortfolios(security).FirstOrDefault()?.AccountID ?? "empty";
			else
				accountId = !string.IsNullOrEmpty(SubaccountName) ? SubaccountName + "_" : "empty";

			if (!string.IsNullOrEmpty(PortfolioName))
				accountId = PortfolioName + "_" + accountId;

			long orderExtId;
			switch (response)
			{
				case FtxOrder ftxOrder:
					orderExtId = GetOrderExtId(ftxOrder);
					break;
				case FtxTriggerOrder triggerOrder:
					orderExtId = extId ?? GetOrderExtId(triggerOrder.Id, triggerOrder.Market);
					break;
				default:
					throw new ArgumentOutOfRangeException("type");
			}

			ProcessOrder(accountId, code, orderExtId, (b, order) =>
			{
				order.Id = response.Id.ToString();
				order.Time = response.CreatedAt.ToUniversalTime();
				order.Direction = response.Side switch
				{
					"buy" => OrderDirections.Buy,
					"sell" => OrderDirections.Sell,
					_ => throw new ArgumentOutOfRangeException(response.Side)
				};

				if (response is FtxOrder activeOrder)
				{
					order.Price = activeOrder.Type switch
					{
						"limit" => activeOrder.Price ?? order.Price,
						"market" => 0,
						_ => throw new ArgumentOutOfRangeException(response.Type)
					};

					if (activeOrder.ClientId == null)
						_ = RequestStopOrders();
				}
				else if (response is FtxTriggerOrder stopOrder && response.Type == "stop")
				{
					order.TriggerPrice = stopOrder.TriggerPrice ?? order.TriggerPrice;
				}
				else
				{
					throw new ArgumentOutOfRangeException(response.Side);
				}

				order.Type = response.Type switch
				{
					"limit" => OrderTypes.Limit,
					"market" => OrderTypes.Market,
					"stop" => OrderTypes.Stop,
					_ => throw new ArgumentOutOfRangeException("type")
				};

				order.QuantityToFill = response.Size;

				if (response.Status != "closed")
				{
					if (response is FtxOrder openOrder)
						order.Unfilled = openOrder.RemainingSize.GetValueOrDefault();
					else
						order.Unfilled = response.Size;
				}
				else if (response is FtxOrder closedOrder)
				{
					order.Unfilled = closedOrder.Size;
					_ = RequestWalletBalances();
				}

				order.State = response.Status switch
				{
					"new" or "open" => OrderStates.Active,
					"closed" or "cancelled" or "triggered" => OrderStates.Done,
					_ => throw new ArgumentOutOfRangeException("Status", response.Status, "Unknown order status " + response.Status)
				};
			});
		}

		/// <summary>
		/// A purely numeric client id is parsed directly. Otherwise the part after the last dash is
		/// parsed, so "abc-42" gives 42. When parsing fails, or when there is no client id, the
		/// lookup by exchange id and market is used.
		/// </summary>
		private long GetOrderExtId(FtxOrder order)
		{
			if (order.ClientId == null)
				return GetOrderExtId(order.Id, order.Market);

			if (!order.ClientId.All(char.IsDigit))
				return order.ClientId.Split('-').Last().ToInt64(NumberStyles.Integer, null) ?? GetOrderExtId(order.Id, order.Market);

			return order.ClientId.ToInt64(NumberStyles.Integer, null) ?? GetOrderExtId(order.Id, order.Market);
		}

		/// <summary>
		/// Passing null makes each order resolve its ExtId from its own data.
		/// </summary>
		private void ProcessStopOrderBook(IEnumerable<BaseFtxOrder> orders)
		{
            foreach (var order in orders)
            {
				ProcessOrderStateResponse(order, null);
			}
		}

		/// <summary>
		/// The mark price is the mean of the last trade, ask and bid; for example 100, 101 and 99
		/// give 100. The market must already be present in _markets.
		/// </summary>
		private void ProcessLastPrice(Messages.Trade trade, string market)
		{
			var ftxMarket = _markets[market];
			ftxMarket.Last = trade.Price;

			if (ftxMarket == null)
			{
				LoggerHelper.LogError(this, "Market {0} not found", market);
				throw new KeyNotFoundException("Market not found");
			}

			ProcessSecurity(market, security =>
			{
				security.MarkPrice = (trade.Price + ftxMarket.Ask + ftxMarket.Bid) / 3;
			});
		}

		/// <summary>
		/// Each rate's future must already be present in _markets.
		/// </summary>
		private void ProcessFundingRates(IEnumerable<FtxRate> rates)
		{
			foreach (var rate in rates)
			{
				var code = rate.Future;

				if (_markets[code] == null)
				{
					LoggerHelper.LogError(this, "Market {0} not found", code);
					throw new KeyNotFoundException("Market not found");
				}

				ProcessSecurity(code, security => security.FundingRate = rate.Rate);
			}
		}

		/// <summary>
		/// A message that fails to serialize is logged and dropped, and so is a message sent while
		/// the socket is down. For login messages only the type name is logged, so signed fields
		/// stay out of the log. SendAsync is not awaited, so this catch only sees exceptions thrown
		/// before it returns.
		/// </summary>
		private void SendMessage(object message, ObvenoWebSocket websocket)
		{
			if (websocket == null)
			{
				LoggerHelper.LogDebug(this, $"Can't send message {message}, websocket is not created, message is skipped");
				return;
			}

			string json;
			try
			{
				json = JsonConvert.SerializeObject(message);
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "Error happened while serializing websocket message", ex, true);
				return;
			}

			try
			{
				if (!websocket.IsConnected)
					LoggerHelper.LogDebug(this, "Websocket is not connected, message is skipped: " + (message is FtxWsAuth ? message.GetType().Name : json));
				else
					websocket.SendAsync(json);
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "Error happened while sending websocket message", ex, true);
			}
		}

		/// <summary>
		/// Logs in with a millisecond timestamp and its signature, adding the subaccount when set,
		/// then subscribes to orders and fills right after in that order. Market data subscriptions
		/// are not sent again here.
		/// </summary>
		private void WebsocketOnConnected(ObvenoWebSocket websocket)
		{
			LogWebsocketDebug(websocket, "Websocket connected to " + websocket.Url);

			var time = DateTime.UtcNow.ToUnixTimestampMs();
			var sign = CreateWebsocketSignature(time, ApiSettings.Secret);

			var auth = new FtxWsAuth
			{
				Args = new Args
				{
					Key = ApiSettings.Key,
					Time = time,
					Sign = sign
				}
			};

			if (!string.IsNullOrEmpty(SubaccountName))
				auth.Args.Subaccount = SubaccountName;

			SendMessage(auth, websocket);
			SendOrderSubscription(websocket);
			SendFillsSubscription(websocket);
		}

		/// <summary>
		/// Private channels carry the subaccount so the exchange scopes the events to it.
		/// </summary>
		private void SendFillsSubscription(ObvenoWebSocket websocket)
		{
			var request = new FtxSubscriptionRequest(true) { Channel = "fills" };

			if (!string.IsNullOrEmpty(SubaccountName))
				request.Subaccount = SubaccountName;

			SendMessage(request, websocket);
		}

		private void SendOrderSubscription(ObvenoWebSocket websocket)
		{
			var request = new FtxSubscriptionRequest(true) { Channel = "orders" };

			if (!string.IsNullOrEmpty(SubaccountName))
				request.Subaccount = SubaccountName;

			SendMessage(request, websocket);
		}

		/// <summary>
		/// Cancellations are ignored, and only the first real error is kept until
		/// HandleWebsocketDisconnection raises it.
		/// </summary>
		private void WebSocketOnError(ObvenoWebSocket websocket, Exception exception)
		{
			if (exception is OperationCanceledException canceledException && canceledException.CancellationToken.IsCancellationRequested)
				return;

			if (_error == null)
				_error = exception;
		}

		private void WebsocketOnDisconnected(ObvenoWebSocket websocket, ObvenoWebSocket.CloseEventArgs args)
		{
			HandleWebsocketDisconnection();
		}

		/// <summary>
		/// An error with code 400 is treated as a lost session that was not working; other errors
		/// and info messages are only logged. An unknown type throws, and the catch below logs it.
		/// </summary>
		private void ProcessWebsocketError(FtxWsError error)
		{
			try
			{
				switch (error.Type)
				{
					case "error":
						if (error.Code == 400)
						{
							LogWebsocketWarn(_websocket, "Websocket request was rejected");
							OnDisconnected(false);
							return;
						}

						LogWebsocketWarn(_websocket, error.Message);
						return;
					case "info":
						LoggerHelper.LogWarn(this, error.Message);
						break;
					default:
						throw new TypeLoadException("Unknown websocket message type " + error.Type);
				}
			}
			catch (Exception ex)
			{
				LogWebsocketError(_websocket, "Error happened while processing websocket error", ex);
			}
		}

		/// <summary>
		/// Signs the timestamp followed by "websocket_login" and returns lower-case hex without
		/// dashes, the same encoding SignRequest uses.
		/// </summary>
		private static string CreateWebsocketSignature(long time, string secret)
		{
			var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret));
			var message = $"{time}websocket_login";
			return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(message))).Replace("-", string.Empty).ToLower();
		}

		private void OnLimitReached(RateLimiter limiter, int delay)
		{
			LoggerHelper.LogWarnWithFloodProtection(this, $"Rest requests limit is reached, waiting for {delay} ms before next request", null);
		}

		#endregion

		/// <summary>
		/// Tier chooses the public limiter only when the constructor runs, and the address defaults
		/// likewise reach the HTTP client only there.
		/// </summary>
		public class FtxApiSettings
		{
			public bool IsEnabled { get; set; }

			public string Key { get; set; } = "Empty id";

			public string Secret { get; set; } = "Empty secret key";

			public string BaseRestAddress { get; set; } = "https://rest.example/";

			public string BaseWebsocketAddress { get; set; } = "wss://ws.example/";

			public string Account { get; set; } = "FTX";

			public TierType Tier { get; set; }
		}

		public class FtxFutureSpec
		{
			public decimal ImfFactor { get; set; }

			public decimal ImfWeight { get; set; }

			public decimal MmfWeight { get; set; }
		}
	}
}
