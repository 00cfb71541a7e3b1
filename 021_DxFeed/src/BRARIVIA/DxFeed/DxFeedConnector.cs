/*
 * Connects to dxFeed through its native library, turns its market events into the base connector's
 * ticks, best bid/ask, depth and open interest, and serves historical and live candles. Native
 * callbacks, the event relay and background tasks all call Enqueue, and OnProcess handles each
 * queued message by its type. A connect runs in this order: status Authorized, then
 * OperationResult, then DownloadDetails, then InstrumentProfileHolder, then
 * ApplyInstrumentProfiles, then OnConnected. Candle requests are split into date chunks,
 * downloaded one at a time over HTTP, replayed as CandleCsvReader messages and then moved to live
 * subscription. The candle methods need _exchanges, which is filled only when Contracts is first
 * read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using com.dxfeed.api;
using com.dxfeed.api.candle;
using com.dxfeed.api.connection;
using com.dxfeed.api.data;
using com.dxfeed.api.events;
using com.dxfeed.ipf;
using com.dxfeed.native;
using BRARIVIA.Core;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Extensions;
using BRARIVIA.Core.Models;
using BRARIVIA.DxFeed.Schedule;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Network;
using Exchange = BRARIVIA.Core.Models.Exchange;

namespace BRARIVIA.DxFeed;

public class DxFeedConnector : BaseConnector<IDxMarketEvent, string, string>, ICandleProvider
{
	/// <summary>
	/// Zone used by the time conversions for futures outside CME that have no Exchange entry.
	/// </summary>
	private static readonly TimeZoneInfo MskTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("Russian Standard Time");

	/// <summary>
	/// One native subscription per pair of security type and exchange, shared by every security of
	/// that pair. Symbols are added to and removed from it; no new subscription is made per
	/// security.
	/// </summary>
	private readonly SyncDictionary<Tuple<SecType, string?>, IDxSubscription> _subscriptions;

	/// <summary>
	/// Price-level books opened for a security's order book subscription, one per event source.
	/// They are disposed on unsubscribe and on an unrequested disconnect.
	/// </summary>
	private readonly SyncDictionary<Security, List<IPriceLevelBook>> _priceLevelBooks;

	private readonly InstrumentProfileLoader _instrumentProfilesManager;

	private readonly MarketDepthProvider _marketDepthProvider;

	private readonly QuoteHistory _quoteHistory;

	private readonly MarketEventRelay _marketEventRelay;

	private NativeConnection? _nativeConnection;

	/// <summary>
	/// Serializes the calls that create native subscriptions and the calls that change candle
	/// subscriptions.
	/// </summary>
	private readonly object _dxdlbLocker = new object();

	/// <summary>
	/// Together with _disconnecting, decides in ProcessConnectionEvent whether native objects are
	/// disposed and which flag OnDisconnected gets.
	/// </summary>
	private bool _connected;

	private bool _disconnecting;

	/// <summary>
	/// Token from the authenticator. It stays null on a simple connection, and candle downloads
	/// then throw before any HTTP call.
	/// </summary>
	private string? _token;

	private int _depthLevelsCount;

	private bool _alignToSession;

	private IDxFeedAuthenticator? _authenticator;

	/// <summary>
	/// Active candle requests, each with the aggregator that builds its candles. A request must be
	/// present here for downloaded batches and live updates to be applied.
	/// </summary>
	private readonly ConcurrentDictionary<OuterCandlesRequest, VolumeCandleAggregator> _requests;

	private IReadOnlyList<Contract>? _contracts;

	private ScheduleParser? _scheduleParser;

	/// <summary>
	/// Exchange, with its time zone and working times, for each security. CreateCandleContracts
	/// fills it, and time conversion and the candle paths read it.
	/// </summary>
	private readonly Dictionary<Security, Exchange> _exchanges;

	private readonly CandleSubscriptionManager _candleSubscriptionManager;

	private readonly CandleTypes[] _supportedCandleTypes =
	{
		CandleTypes.HighLowLast, CandleTypes.Trades,
	};

	private readonly HttpClient _httpClient = new();

	/// <summary>
	/// Pending candle downloads, each with the completion source that returns its result to the
	/// awaiting ExecuteCandleRequestAsync call.
	/// </summary>
	private readonly ConcurrentQueue<(OuterCandlesRequest, TaskCompletionSource<CandleCsvReader>)> _candleTasks;

	private readonly RateLimiter _rateLimiter;

	private readonly BaseLoggerSource _candleLoggerSource;

	/// <summary>
	/// Holds 0 when no drain loop runs and 1 while ClearRequestsAsync is handling an item.
	/// </summary>
	private int _queueFlag;

	/// <summary>
	/// Days of full-volume detail fetched for aggregated candles. The property setter keeps it at 1
	/// or more.
	/// </summary>
	private int _daysBackWithFullVolume;

	public DxFeedConnector()
	{
		LoggerName = "DxFeed";
		_subscriptions = new SyncDictionary<Tuple<SecType, string?>, IDxSubscription>();
		_priceLevelBooks = new SyncDictionary<Security, List<IPriceLevelBook>>();
		_instrumentProfilesManager = new InstrumentProfileLoader { ParentLoggerSource = this };
		_marketDepthProvider = new MarketDepthProvider { ParentLoggerSource = this };
		_quoteHistory = new QuoteHistory();
		// The relay receives native callbacks and passes them to EnqueueMarketEvent, so every
		// market event reaches OnProcess through the same queue.
		_marketEventRelay = new MarketEventRelay(_quoteHistory, EnqueueMarketEvent) { ParentLoggerSource = this };
		_requests = new ConcurrentDictionary<OuterCandlesRequest, VolumeCandleAggregator>();
		_exchanges = new Dictionary<Security, Exchange>();
		_candleSubscriptionManager = new CandleSubscriptionManager(this) { ParentLoggerSource = this };
		_candleTasks = new ConcurrentQueue<(OuterCandlesRequest, TaskCompletionSource<CandleCsvReader>)>();
		// Candle downloads go one at a time, at most one a second.
		_rateLimiter = new RateLimiter(1);
		_candleLoggerSource = new BaseLoggerSource { LoggerName = "DxFeedCandles", ParentLoggerSource = this };
	}

	public override bool IsSupportedServerOCO => false;

	public override bool IsSupportedStopOrders => false;

	public override bool IsSupportedTradingFunctions => false;

	public override bool IsSupportedRussianMarket => false;

	public override bool IsSupportedAmericanFutures => true;

	public override bool IsSupportedAmericanStocks => true;

	public IInstrumentProfilesManager InstrumentProfilesManager => _instrumentProfilesManager;

	public int BidAskQueueSize
	{
		get { return _quoteHistory.GetCapacity(); }
		set { _quoteHistory.SetCapacity(value); }
	}

	public EndPoint? DataEndPoint { get; set; }

	public string? IpfEndPoint { get; set; }

	public string? CandleDataEndPoint { get; set; }

	public bool CheckExchangeOnSearchSecurities { get; set; }

	public ICollection<string>? AvailableFeeds { get; private set; }

	public int DepthLevelsCount
	{
		get => _depthLevelsCount;
		set => _depthLevelsCount = value;
	}

	public bool AlignToSession
	{
		get => _alignToSession;
		set => _alignToSession = value;
	}

	public IDxFeedAuthenticator? Authenticator
	{
		get => _authenticator;
		set => _authenticator = value;
	}

	/// <summary>
	/// Builds the id as code, underscore, exchange from the profile's trading symbol, so code ABC
	/// on exchange XYZ gives ABC_XYZ. ApplyInstrumentProfiles uses the same rule. Returns null when
	/// the profile has no trading symbol.
	/// </summary>
	public string? GetSecurityId(InstrumentProfile profile)
	{
		if (profile == null)
		{
			throw new ArgumentNullException(nameof(profile));
		}

		var codeAndExchange = profile.ToTradingSymbol();

		if (!codeAndExchange.HasValue)
		{
			return null;
		}

		return codeAndExchange.Value.Item1 + "_" + codeAndExchange.Value.Item2;
	}

	protected override void OnConnect()
	{
		// The endpoint must be set first, because the native connection and the derived profile
		// and candle URLs all come from it.
		if (DataEndPoint == null)
		{
			throw new InvalidOperationException("Data endpoint is not set");
		}

		_connected = true;
		_disconnecting = false;
		// Order books from any earlier session are dropped before the new session starts.
		_marketDepthProvider.ClearOrderBooks();
		base.OnConnect();

		// When the native library cannot be prepared, a failed result is already queued, so
		// connecting stops here without creating a connection object.
		if (!TryLoadDxLibrary())
		{
			return;
		}

		InitializeLoggingAndEvents();

		// Creation failures, including authenticator errors, become a failed OperationResult, and
		// ProcessConnectionEvent handles that as a disconnect.
		try
		{
			_nativeConnection = CreateNativeConnection();
		}
		catch (Exception ex)
		{
			Enqueue(new OperationResult(false, ex));
		}
	}

	/// <summary>
	/// Prepares the native library directory under DataPath. Image-format and missing-library
	/// errors go through DispatchException to add a runtime hint. Any other error is queued
	/// unchanged.
	/// </summary>
	private bool TryLoadDxLibrary()
	{
		try
		{
			this.PrepareNativeDirectory(DataPath);
			return true;
		}
		catch (BadImageFormatException ex)
		{
			DispatchException(ex);
		}
		catch (DllNotFoundException ex)
		{
			DispatchException(ex);
		}
		catch (Exception ex)
		{
			Enqueue(new OperationResult(false, ex));
		}

		return false;
	}

	private void InitializeLoggingAndEvents()
	{
		var logPath = Path.Combine(DataPath, "nativejni.log");

		try
		{
			// A logging failure is only logged, and connecting continues without native log
			// output.
			NativeTools.InitializeLogging(logPath, true, true, false);
		}
		catch (Exception ex)
		{
			this.LogError($"Unable to initialize dxFeed native logging: {logPath}", ex);
		}
	}

	protected override void OnDisconnect()
	{
		// _disconnecting marks this disconnect as requested, so ProcessConnectionEvent skips
		// disposing native objects and passes false to OnDisconnected.
		_connected = false;
		_disconnecting = true;

		// Native Disconnect runs on the thread pool, and the NotConnected status it leads to is
		// handled by OnConnectionStatusChanged, which queues the failed result. When the
		// connection is already not connected, that result is queued here directly.
		if (_nativeConnection!.Status != ConnectionStatus.NotConnected)
		{
			_ = Task.Run(() => _nativeConnection.Disconnect());
		}
		else
		{
			Enqueue(new OperationResult(false, null));
		}
	}

	/// <summary>
	/// When the OS information shows neither runtime redistributable installed, the error is
	/// wrapped in one with install guidance; otherwise the original error is used. Both cases are
	/// queued as a failed OperationResult.
	/// </summary>
	private void DispatchException(Exception exception)
	{
		OperationResult dispatchEvent;

		var computerInformation = ComputerInformation.OSInformation;

		if (computerInformation is
		    {
			    IsVcRedist2015Installed: false,
			    IsVcRedist2019Installed: false
		    })
		{
			var newException = new Exception(
				"You need to install visual c++ redist files 2015-2022. Visual c++ redist will be started automatically after you close all software except OBVENO. Download it from microsoft at https://aka.ms/vs/17/release/vc_redist.x64.exe or https://aka.ms/vs/17/release/vc_redist.x86.exe",
				exception);

			dispatchEvent = new OperationResult(false, newException);
		}
		else
		{
			dispatchEvent = new OperationResult(false, exception);
		}

		Enqueue(dispatchEvent);
	}

	/// <summary>
	/// Picks a provider name by matching the data endpoint host, case-insensitively, against two
	/// known hosts; any other endpoint throws. DownloadDetails adds suffixes to this name to build
	/// the default profile and candle URLs.
	/// </summary>
	private string GetDxFeedDataProviderName()
	{
		var addressWithPort = DataEndPoint!.GetAddressWithPort();

		if (addressWithPort != null)
		{
			if (addressWithPort.ToLower().Contains("demo.dxfeed.com"))
			{
				return StringLookup.GetString(1062881277);
			}

			if (addressWithPort.ToLower().Contains("tools.dxfeed.com"))
			{
				return StringLookup.GetString(1062881213);
			}
		}

		throw new InvalidOperationException("Invalid DataEndPoint for dxFeed integration.");
	}

	/// <summary>
	/// Runs outside the queue. It fills in default endpoints, downloads the instrument profiles
	/// with the token, and on any download failure loads the copy stored under DataPath. The holder
	/// is queued in every case, so OnProcess applies whatever profiles it holds and then calls
	/// OnConnected.
	/// </summary>
	private async void DownloadDetails()
	{
		var holder = new InstrumentProfileHolder();

		try
		{
			try
			{
				// Endpoints the user has set are kept; only blank ones are derived from the data
				// endpoint.
				if (string.IsNullOrWhiteSpace(IpfEndPoint))
				{
					IpfEndPoint = GetDxFeedDataProviderName() + StringLookup.GetString(1062879378);
					this.LogDebug(StringLookup.GetString(1062879385), IpfEndPoint, DataEndPoint!.GetAddressWithPort());
				}

				if (string.IsNullOrWhiteSpace(CandleDataEndPoint))
				{
					CandleDataEndPoint = GetDxFeedDataProviderName() + StringLookup.GetString(1062879327);
					this.LogDebug(StringLookup.GetString(1062879309), CandleDataEndPoint, DataEndPoint!.GetAddressWithPort());
				}

				var stopwatch = Stopwatch.StartNew();

				holder.SetProfiles(await _instrumentProfilesManager.LoadAsync(IpfEndPoint!, _token!, DataPath));

				stopwatch.Stop();
				this.LogDebug($"{StringLookup.GetString(1062880250)}{stopwatch.Elapsed}");
			}
			catch (Exception exception)
			{
				this.LogError(StringLookup.GetString(1062880217), exception);
				holder.SetProfiles(_instrumentProfilesManager.Load(DataPath));
			}
		}
		catch (Exception exception)
		{
			throw new InvalidOperationException("Unable to download security details", exception);
		}
		finally
		{
			Enqueue(holder);
		}
	}

	/// <summary>
	/// Registers or updates a Security for each profile that has a trading symbol. The connector id
	/// is the profile's symbol, the security id is code_exchange, and UpdateProfile fills in the
	/// rest through ProcessSecurity.
	/// </summary>
	private void ApplyInstrumentProfiles(InstrumentProfileHolder holder)
	{
		try
		{
			foreach (var profile in holder.GetProfiles())
			{
				var codeAndExchange = profile.ToTradingSymbol();

				if (!codeAndExchange.HasValue)
				{
					continue;
				}

				var code = codeAndExchange.Value.Item1;
				var exchange = codeAndExchange.Value.Item2;
				var connectorId = profile.GetSymbol();
				var securityId = code + "_" + exchange;

				ProcessSecurity(connectorId, securityId, profile, UpdateProfile);

				continue;

				void UpdateProfile(InstrumentProfile s, bool _, Security s2)
				{
					// A description that ends in '=6/' and contains '_' keeps only the text before
					// the first '_', so 'ABC_x=6/' becomes 'ABC'. Trailing underscores are then
					// trimmed, so 'ABC__' becomes 'ABC'. An empty result falls back to the code.
					var description = profile.GetDescription();

					if ((description != null) && description.EndsWith("=6/") && (description.Contains('_')))
					{
						description = description.Substring(0, description.IndexOf('_'));
					}

					if ((description != null) && description.EndsWith("_"))
					{
						description = description.TrimEnd('_');
					}

					if (description.IsNullOrWhiteSpace())
					{
						description = code;
					}

					s2.ConnectorId = connectorId;
					s2.Code = code;
					s2.Exchange = exchange;
					s2.Instrument = description;
					s2.TradingHours = profile.GetTradingHours();

					// An empty type name or one listed name means Option, two other names mean
					// Stock and Index, and every other name is treated as Future.
					var typeName = s.GetTypeName();

					if (typeName == "" || typeName == StringLookup.GetString(1062879741))
					{
						s2.Type = SecType.Option;
					}
					else if (typeName == StringLookup.GetString(1062879727))
					{
						s2.Type = SecType.Stock;
					}
					else if (typeName == StringLookup.GetString(1062879707))
					{
						s2.Type = SecType.Index;
					}
					else
					{
						s2.Type = SecType.Future;
					}

					// Tick size comes from the increments text split on spaces. With no tokens the
					// whole text is parsed, with exactly three tokens the last is used, and with
					// any other count the first is used, so '0.25' gives 0.25. A value that does
					// not parse gives 1.
					var priceIncrements = s.GetPriceIncrements();
					var incrementsArray = priceIncrements.Split(new[] { ' ' },
						StringSplitOptions.RemoveEmptyEntries);
					if (incrementsArray.Length == 0)
					{
						s2.TickSize = priceIncrements.ToDecimalInvariant(NumberStyles.Number) ?? 1;
					}
					else if (incrementsArray.Length == 3)
					{
						s2.TickSize =
							incrementsArray[incrementsArray.Length - 1].ToDecimalInvariant(NumberStyles.Number) ?? 1;
					}
					else
					{
						s2.TickSize = incrementsArray[0].ToDecimalInvariant(NumberStyles.Number) ?? 1;
					}

					// Tick cost is the multiplier times the tick size, so a multiplier of 50 with
					// a tick of 0.25 gives 12.5. A zero multiplier gives a tick cost of 1.
					var tickCost = (decimal)s.GetMultiplier();
					s2.TickCost = tickCost == decimal.Zero ? 1 : tickCost * s2.TickSize;
					s2.LotSize = 1;

					switch (s2.Type)
					{
						// Options with the listed type name expire one year from now. Options with
						// an empty type name take the profile's expiration time.
						case SecType.Option:
							s2.Expiration = s.GetTypeName() == StringLookup.GetString(1062879741)
								? DateTime.Now.AddYears(1)
								: s.GetExpirationTime();

							break;

						case SecType.Future:
							if (s2.Exchange == "CME")
							{
								s2.VolumeMultiplier = 1;
							}
							else
							{
								s2.VolumeMultiplier = 1;
							}

							break;
					}
				}
			}

			// The profile list is released once every profile has been applied.
			holder.SetProfiles(null);
		}
		catch (Exception exception)
		{
			throw new InvalidOperationException("Unable to download security details", exception);
		}
	}

	/// <summary>
	/// Without an authenticator it connects by address only and leaves the token and AvailableFeeds
	/// unchanged. With one, it fetches the token and the feeds that token grants, then connects
	/// with the token.
	/// </summary>
	private NativeConnection CreateNativeConnection()
	{
		if (Authenticator == null)
		{
			this.LogInfo("Using simple connection");
			return new NativeConnection(DataEndPoint!.GetAddressWithPort(), OnConnectionOpen, OnConnectionStatusChanged);
		}
		else
		{
			var (token, tokenFeeds) = Authenticator!.GetToken();
			_token = token;
			SetAvailableFeeds(tokenFeeds);
			return new NativeConnection(DataEndPoint!.GetAddressWithPort(), token!, OnConnectionOpen, OnConnectionStatusChanged);
		}
	}

	private void SetAvailableFeeds(ICollection<string>? tokenFeeds)
	{
		AvailableFeeds = tokenFeeds;
		if (AvailableFeeds != null)
		{
			this.LogInfo("Auth permissions: " + string.Join(",", AvailableFeeds));
		}
	}

	/// <summary>
	/// Maps native status changes to queued OperationResults. Authorized becomes success, and
	/// NotConnected becomes failure, carrying a refusal error only when the previous status was
	/// LoginRequired. Connected and LoginRequired queue nothing, and any other status throws from
	/// the callback.
	/// </summary>
	private void OnConnectionStatusChanged(IDxConnection connection, ConnectionStatus oldStatus,
		ConnectionStatus newStatus)
	{
		this.LogInfo($"Connection to [{connection.GetHashCode()}] {oldStatus} -> {newStatus}");

		switch (newStatus)
		{
			case ConnectionStatus.Authorized:
				Enqueue(new OperationResult(true, null));
				break;

			case ConnectionStatus.NotConnected:
				if (oldStatus == ConnectionStatus.LoginRequired)
				{
					Enqueue(new OperationResult(false, new Exception("Connection refused by remote host")));
				}
				else
				{
					Enqueue(new OperationResult(false, null));
				}

				break;

			case ConnectionStatus.Connected:
				break;

			case ConnectionStatus.LoginRequired:
				break;

			default:
				throw new ArgumentOutOfRangeException(nameof(newStatus), newStatus, null);
		}
	}

	private void OnConnectionOpen(IDxConnection connection)
	{
		this.LogInfo($"Connection to [{connection.GetHashCode()}] opened.");
	}

	/// <summary>
	/// Single entry point for queued messages; types not listed are ignored. The
	/// InstrumentProfileHolder case is the step that completes a connect.
	/// </summary>
	protected override void OnProcess(IDxMarketEvent message)
	{
		switch (message)
		{
			case OperationResult operationResult:
				ProcessConnectionEvent(operationResult);
				break;

			case SearchRequest searchRequest:
				ProcessSearchSecuritiesEvent(searchRequest);
				break;

			case IDxTimeAndSale trade:
				ProcessTimeAndSaleEvent(trade);
				break;

			case IDxQuote bestBidAndAsk:
				ProcessQuoteEvent(bestBidAndAsk);
				break;

			case IDxOrder orderBook:
				ProcessOrder(orderBook);
				break;

			case CandleUpdate candleUpdate:
				ProcessCandleUpdate(candleUpdate);
				break;

			case InstrumentProfileHolder profileHolder:
				ApplyInstrumentProfiles(profileHolder);
				OnConnected();
				break;

			case CandleCsvReader candleReader:
				ProcessCandlesResponse(candleReader);
				break;

			case OrderSnapshotMessage orderSnapshot:
				ProcessOrderSnapshot(orderSnapshot);
				break;

			case OrderBookView orderBookView:
				ProcessOrderBookView(orderBookView);
				break;

			case IDxSummary summary:
				ProcessSummaryData(summary);
				break;
		}
	}

	private void ProcessConnectionEvent(OperationResult message)
	{
		// Success only starts the profile download. The connect is reported later, when the
		// profile holder comes back through the queue.
		if (message.IsSuccess())
		{
			_connected = false;
			DownloadDetails();
		}
		else
		{
			// Native subscriptions, books and the connection are disposed only when OnDisconnect
			// did not request the disconnect. The collections are cleared and the connection
			// reference dropped in both cases, and any error is raised before OnDisconnected.
			if (!_disconnecting)
			{
				foreach (var sub in _subscriptions.Values)
				{
					sub.Dispose();
				}

				foreach (var books in _priceLevelBooks.Values)
				{
					foreach (var book in books)
					{
						book.Dispose();
					}
				}

				_nativeConnection?.Dispose();
			}

			_subscriptions.Clear();
			_priceLevelBooks.Clear();
			_nativeConnection = null;

			if (message.GetError() != null)
			{
				RaiseError(message.GetError());
			}

			// The flag is true only when the disconnect was not requested and _connected is false,
			// which holds after the success path has reset it. A failure during OnConnect, while
			// _connected is still true, passes false.
			OnDisconnected(!_connected && !_disconnecting);
			_disconnecting = false;
		}
	}

	/// <summary>
	/// Runs the filter over known securities. An empty match is reported as a 'not found' error
	/// with the empty array, and a thrown error is reported with an empty sequence.
	/// </summary>
	private void ProcessSearchSecuritiesEvent(SearchRequest message)
	{
		var filter = message.GetFilter();

		try
		{
			var securityArray = Securities.Filter(filter, CheckExchangeOnSearchSecurities, true, false).ToArray();

			var exception = (securityArray.Length == 0) ? new Exception("not found") : null;

			RaiseSearchSecuritiesResult(filter, exception, securityArray);
		}
		catch (Exception exception)
		{
			this.LogError("Unable to process SearchSecurities()", exception);
			RaiseSearchSecuritiesResult(filter, exception, Enumerable.Empty<Security>());
		}
	}

	/// <summary>
	/// Invalid ticks and those with TTE_SYNC sale conditions are dropped. The rest are
	/// scope-checked, moved to exchange time and passed on with size scaled by VolumeMultiplier and
	/// with the security's current open interest.
	/// </summary>
	private void ProcessTimeAndSaleEvent(IDxTimeAndSale trade)
	{
		if (!trade.IsValidTick)
		{
			return;
		}

		//Filter InvalidTrade
		if (trade.ExchangeSaleConditions == "TTE_SYNC")
		{
			return;
		}

		ProcessSecurity(trade.EventSymbol, security =>
		{
			if (!IsSecurityCorrectScope(security, trade.Scope))
			{
				return;
			}

			var direction = trade.ToTradeDirection();

			var timeStamp = ConvertTime(security, trade.Time);

			ProcessTick(security, trade.Index, timeStamp, direction, (decimal)trade.Price,
				(decimal)trade.Size * security.VolumeMultiplier, string.Empty, security.OpenInterest);
		});
	}

	private void ProcessQuoteEvent(IDxQuote bestBidAndAsk)
	{
		// Events for symbols that are not known securities are dropped.
		var security = GetSecurity(bestBidAndAsk.EventSymbol);

		if (security is null)
		{
			return;
		}

		if (!IsSecurityInCorrectScope(security, bestBidAndAsk.Scope))
		{
			return;
		}

		// A side whose price is NaN or infinite is skipped while the other side is still pushed.
		// Each side uses its own timestamp and takes its volume from GetVolume.
		var hasBid = !bestBidAndAsk.BidPrice.IsNanOrInfinity();
		var hasAsk = !bestBidAndAsk.AskPrice.IsNanOrInfinity();

		if (!hasBid && !hasAsk)
		{
			return;
		}

		if (hasBid)
		{
			PushBid(security, bestBidAndAsk.BidPrice, bestBidAndAsk.BidSize);
		}

		if (hasAsk)
		{
			PushAsk(security, bestBidAndAsk.AskPrice, bestBidAndAsk.AskSize);
		}

		return;

		void PushBid(Security security, double price, double size)
		{
			var time = ConvertTime(security, bestBidAndAsk.BidTime);

			ProcessBestBidAsk(security, time, MarketDataType.Bid, (decimal)price, GetVolume(security, size), string.Empty);
		}

		void PushAsk(Security security, double price, double size)
		{
			var time = ConvertTime(security, bestBidAndAsk.AskTime);

			ProcessBestBidAsk(security, time, MarketDataType.Ask, (decimal)price, GetVolume(security, size), string.Empty);
		}
	}

	/// <summary>
	/// The depth provider turns the order event into depth entries. Inside the callback given to
	/// ProcessMarketDepths, each entry is bound to the security, moved to exchange time and scaled
	/// by VolumeMultiplier, changing the entries in place.
	/// </summary>
	private void ProcessOrder(IDxOrder orderBook)
	{
		var security = GetSecurity(orderBook.EventSymbol);

		if (security is null)
		{
			return;
		}

		var rx = _marketDepthProvider.GetDepthForOrder(security, orderBook);

		if (rx.Count == 0)
		{
			return;
		}

		ProcessMarketDepths(security, s =>
		{
			foreach (var marketDepth in rx)
			{
				marketDepth.Security = s;
				marketDepth.Time = ConvertTime(s, marketDepth.Time);
				marketDepth.Volume *= s.VolumeMultiplier;
			}

			return rx;
		});
	}

	/// <summary>
	/// Same steps as ProcessOrder, for a batch snapshot of orders.
	/// </summary>
	private void ProcessOrderSnapshot(OrderSnapshotMessage orderSnapshot)
	{
		var security = GetSecurity(orderSnapshot.GetSymbol());

		if (security is null)
		{
			return;
		}

		var marketDepths = _marketDepthProvider.GetDepthFromOrderBatch(orderSnapshot);

		if (marketDepths.Count == 0)
		{
			return;
		}

		ProcessMarketDepths(security, s =>
		{
			foreach (var marketDepth in marketDepths)
			{
				marketDepth.Security = s;
				marketDepth.Time = ConvertTime(s, marketDepth.Time);
				marketDepth.Volume *= s.VolumeMultiplier;
			}

			return marketDepths;
		});
	}

	/// <summary>
	/// Same steps as ProcessOrder, for a price-level book view found by the view's name.
	/// </summary>
	private void ProcessOrderBookView(OrderBookView orderBookView)
	{
		var security = GetSecurity(orderBookView.GetName());

		if (security is null)
		{
			return;
		}

		var marketDepths = _marketDepthProvider.GetDepthFromPriceLevelBatch(orderBookView);

		if (marketDepths.Count == 0)
		{
			return;
		}

		ProcessMarketDepths(security, s =>
		{
			foreach (var marketDepth in marketDepths)
			{
				marketDepth.Security = s;
				marketDepth.Time = ConvertTime(s, marketDepth.Time);
				marketDepth.Volume *= s.VolumeMultiplier;
			}

			return marketDepths;
		});
	}

	/// <summary>
	/// Summary events only update open interest, which ProcessTimeAndSaleEvent then attaches to
	/// later ticks.
	/// </summary>
	private void ProcessSummaryData(IDxSummary summary)
	{
		ProcessSecurity(summary.EventSymbol, s => { s.OpenInterest = (decimal)summary.OpenInterest; });
	}

	/// <summary>
	/// Only futures outside CME are converted. With an Exchange entry its ToLocalTime is used;
	/// without one the time is treated as UTC and moved to Moscow time. Stocks, options, indexes
	/// and CME futures keep the source time.
	/// </summary>
	private DateTime ConvertTime(Security security, DateTime sourceTime)
	{
		if (security.Type != SecType.Future)
		{
			return sourceTime;
		}

		if (security.Exchange == "CME")
		{
			return sourceTime;
		}

		if (_exchanges.TryGetValue(security, out var exchange))
		{
			return exchange.ToLocalTime(sourceTime);
		}

		var moscowTime = TimeZoneInfo.ConvertTimeFromUtc(sourceTime, MskTimeZoneInfo);

		return moscowTime;
	}

	/// <summary>
	/// Static form of ConvertTime that takes the exchange directly; a null exchange selects the
	/// Moscow fallback.
	/// </summary>
	internal static DateTime ToExchangeLocalTime(DateTime dateTime, Security security, Exchange? exchange)
	{
		if (security.Type != SecType.Future)
		{
			return dateTime;
		}

		if (security.Exchange == "CME")
		{
			return dateTime;
		}

		if (exchange is not null)
		{
			return exchange.ToLocalTime(dateTime);
		}

		var moscowTime = TimeZoneInfo.ConvertTimeFromUtc(dateTime, MskTimeZoneInfo);

		return moscowTime;
	}

	/// <summary>
	/// Inverse of ToExchangeLocalTime under the same rules. It is used to turn request times into
	/// UTC before they are sent to the server.
	/// </summary>
	internal static DateTime ToExchangeUtcTime(DateTime dateTime, Security security, Exchange? ex)
	{
		if (security.Type != SecType.Future)
		{
			return dateTime;
		}

		if (security.Exchange == "CME")
		{
			return dateTime;
		}

		if (ex is not null)
		{
			return ex.ToUtcTime(dateTime);
		}

		var moscowTime = TimeZoneInfo.ConvertTimeToUtc(dateTime, MskTimeZoneInfo);

		return moscowTime;
	}

	/// <summary>
	/// With the BASIC feed, only composite events pass. Otherwise futures on CBOT, NYMEX or GLBX
	/// need regional events, while other futures, options and stocks need composite events. Any
	/// other type, Index included, throws.
	/// </summary>
	private bool IsSecurityInCorrectScope(Security security, Scope scope)
	{
		if (IsAvailableData("BASIC"))
		{
			return scope == Scope.Composite;
		}
		return security.Type switch
		{
			SecType.Future when security.Exchange is
				"CBOT" or
				"NYMEX" or
				"GLBX" =>
				scope == Scope.Regional,

			SecType.Future => scope == Scope.Composite,

			SecType.Option => scope == Scope.Composite,

			SecType.Stock => scope == Scope.Composite,

			_ => throw new ArgumentOutOfRangeException(nameof(security.Type), security.Type, null)
		};
	}

	/// <summary>
	/// Applies the same scope rule as IsSecurityInCorrectScope, here for time and sales.
	/// </summary>
	private bool IsSecurityCorrectScope(Security security, Scope scope)
	{
		if (IsAvailableData("BASIC"))
		{
			return scope == Scope.Composite;
		}
		return security.Type switch
		{
			SecType.Future when security.Exchange is
				"CBOT" or
				"NYMEX" or
				"GLBX" =>
				scope == Scope.Regional,

			SecType.Future => scope == Scope.Composite,

			SecType.Option => scope == Scope.Composite,

			SecType.Stock => scope == Scope.Composite,

			_ => throw new ArgumentOutOfRangeException(nameof(security.Type), security.Type, null)
		};
	}

	/// <summary>
	/// Scales size by VolumeMultiplier, then by 100 for futures on CBOT, NYMEX or GLBX, so size 3
	/// with multiplier 1 on NYMEX gives 300. Types other than the listed ones throw.
	/// </summary>
	private static decimal GetVolume(Security security, double volume)
	{
		var vol = (decimal)volume * security.VolumeMultiplier;

		return security.Type switch
		{
			SecType.Future when security.Exchange is
				"CBOT" or
				"NYMEX" or
				"GLBX" => vol * 100,
			SecType.Future => vol,
			SecType.Option => vol,
			SecType.Stock => vol,

			_ => throw new ArgumentOutOfRangeException(nameof(security.Type), security.Type, null)
		};
	}

	private IEnumerable<string> GetEventSource(Security security)
	{
		return GetEventSource(security.Type, security.Exchange);
	}

	/// <summary>
	/// Chooses the order source from the feeds the token grants: one feed combination forces DEX
	/// and another forces NTV. Otherwise one exchange always gets AGGREGATE_ASK, stocks get the
	/// default source, and options and futures choose by exchange. Each path yields exactly one
	/// name.
	/// </summary>
	private IEnumerable<string> GetEventSource(SecType type, string? exchange)
	{
		if (IsAvailableData(StringLookup.GetString(1062879472)) &&
		    !IsAvailableData(StringLookup.GetString(1062879458)) &&
		    !IsAvailableData(StringLookup.GetString(1062879464)) &&
		    !IsAvailableData("BASIC"))
		{
			yield return OrderSource.DEX.Name;
			yield break;
		}

		if (IsAvailableData("BASIC") &&
		    IsAvailableData(StringLookup.GetString(1062879458)) &&
		    IsAvailableData(StringLookup.GetString(1062879472)))
		{
			yield return OrderSource.NTV.Name;
			yield break;
		}

		// exchange must not be null on this path; upper-casing makes the comparisons
		// case-insensitive.
		var upperExchange = exchange!.ToUpper();
		string source;

		if (upperExchange == StringLookup.GetString(1062879430))
		{
			source = OrderSource.AGGREGATE_ASK.Name;
		}
		else
		{
			switch (type)
			{
				case SecType.Stock:
					source = IndexedEventSource.DEFAULT.Name;
					break;
				case SecType.Option:
					source = upperExchange == StringLookup.GetString(1062879437)
						? OrderSource.AGGREGATE_ASK.Name
						: OrderSource.GLBX.Name;
					break;
				case SecType.Future:
					source = upperExchange == StringLookup.GetString(1062879417)
						? OrderSource.GLBX.Name
						: OrderSource.NTV.Name;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		yield return source;
	}

	/// <summary>
	/// Returns false when there is no feed list, as on a simple connection without an
	/// authenticator.
	/// </summary>
	private bool IsAvailableData(string? s)
	{
		return AvailableFeeds?.Contains(s!) ?? false;
	}

	/// <summary>
	/// Trading functions are reported as unsupported, so order calls do nothing.
	/// </summary>
	protected override void OnRegisterOrder(Order order)
	{
	}

	protected override void OnCancelOrder(Order order, long extId)
	{
	}

	/// <summary>
	/// The search is queued so that it runs on the same processing path as OnProcess.
	/// </summary>
	protected override void OnSearchSecurities(SecurityFilter? filter)
	{
		Enqueue(new SearchRequest(filter));
	}

	protected override void OnSearchSecurities(string securityId)
	{
		OnSearchSecurities(new SecurityFilter { Id = securityId });
	}

	protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
	{
		// Ticks and market depth both use the shared subscription for the security's type and
		// exchange, created on first use, and the security's symbol is added to it.
		if (subscriptionTypes.HasFlag(SubscriptionType.Ticks) ||
		    subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
		{
			var key = new Tuple<SecType, string?>(security.Type, security.Exchange);
			var sub = _subscriptions.GetOrAdd(key, GetOrCreateSubscription);

			sub.AddSymbol(security.ConnectorId);
		}

		// An order book opens one price-level book per event source with DepthLevelsCount levels,
		// and the relay handles all three of its callbacks.
		if (subscriptionTypes.HasFlag(SubscriptionType.OrderBook))
		{
			var sources = GetEventSource(security);

			if (sources == null)
			{
				return;
			}

			var books = new List<IPriceLevelBook>();

			foreach (var source in sources)
			{
				var book = _nativeConnection!.CreatePriceLevelBook(security.ConnectorId, source, DepthLevelsCount);

				book.SetHandlers(
					_marketEventRelay,
					_marketEventRelay,
					_marketEventRelay);

				books.Add(book);
			}

			_priceLevelBooks.Add(security, books);
		}
	}

	protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
	{
		if (subscriptionTypes.HasFlag(SubscriptionType.Ticks) ||
		    subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
		{
			// Only the symbol is removed; the shared subscription stays open for other securities
			// of the same pair.
			if (_subscriptions.TryGetValue(new(security.Type, security.Exchange), out var sub))
			{
				sub.RemoveSymbols(security.ConnectorId);
			}
		}

		if (subscriptionTypes.HasFlag(SubscriptionType.OrderBook))
		{
			// Every book for the security is disposed before its entry is removed.
			if (_priceLevelBooks.TryGetValue(security, out var books))
			{
				foreach (var book in books)
				{
					book.Dispose();
				}

				_priceLevelBooks.Remove(security);
			}
		}
	}

	/// <summary>
	/// Creates a native subscription for quotes, summaries and time and sales, starting one hour
	/// before now, while holding the lock. It then restricts the subscription to the source chosen
	/// for the type and exchange.
	/// </summary>
	private IDxSubscription GetOrCreateSubscription(Tuple<SecType, string?> pair)
	{
		IDxSubscription subscription;
		lock (_dxdlbLocker)
		{
			subscription = _nativeConnection!.CreateSubscription(
				EventType.Quote | EventType.Summary | EventType.TimeAndSale,
				DateTime.UtcNow.AddHours(-1),
				_marketEventRelay);
		}

		var source = GetEventSource(pair.Item1, pair.Item2);

		if (source != null)
		{
			subscription.SetSource(source.ToArray());
		}

		return subscription;
	}

	/// <summary>
	/// Created on first use and reused afterwards.
	/// </summary>
	private ScheduleParser GetScheduleParser() => _scheduleParser ??= new ScheduleParser(DataPath);

	public CandleTypes[] SupportedCandleTypes => _supportedCandleTypes;

	/// <summary>
	/// Built on first read, which also fills _exchanges, the map that the candle methods require.
	/// </summary>
	public IReadOnlyList<Contract> Contracts => _contracts ??= CreateCandleContracts();

	public event Action<ICandleProvider, OuterCandles>? CandlesSnapshot;

	public event Action<ICandleProvider, OuterCandles>? NewCandles;

	public event Action<ICandleProvider, OuterCandlesRequest, DateTime>? ProgressChanged;

	public event Action<ICandleProvider, OuterCandles, Exception?>? CandlesError;

	/// <summary>
	/// Validates and registers a candle request, then starts the download without waiting for it.
	/// Throws for an unsupported candle type, for a security without an Exchange entry and for a
	/// request that is already active.
	/// </summary>
	public void RequestCandles(OuterCandlesRequest request)
	{
		if (!SupportedCandleTypes.Contains(request.CandleType))
		{
			throw new NotSupportedException($"Not supported candle type {request.CandleType}.");
		}

		if (!_exchanges.TryGetValue(request.Security, out var ex))
		{
			throw new InvalidOperationException($"Cannot found exchange for security [{request.Security}]");
		}

		var candleRequest = new VolumeCandleAggregator(request, ex) { ParentLoggerSource = this };
		if (!_requests.TryAdd(request, candleRequest))
		{
			throw new InvalidOperationException($"Request already exists for [{request}]");
		}

		var maxRequestDepth = GetDxFeedAvailableDepth(request.CandleType, (int)request.Period);

		// The span from StartFrom to Stop, or to now in exchange time, must fit the available
		// depth. Trades allow 750 days, so an 800-day span only logs a warning and no download
		// starts.
		if (((request.Stop ?? ToExchangeLocalTime(DateTime.UtcNow, request.Security, ex))
		     - request.StartFrom).TotalDays > maxRequestDepth)
		{
			this.LogWarn($"Requested depth is too deep.Avalaible depth {maxRequestDepth}[{request}]");
			return;
		}

		// Download errors are observed here and reported through CandlesError with an empty candle
		// list and the aggregate's inner error.
		LoadCandlesAsync(request).ContinueWith(t =>
		{
			if (t.IsFaulted)
			{
				t.Exception?.Handle(_ => true);
				var empty = new OuterCandles(request, new List<VolumeCandle>());
				CandlesError?.Invoke(this, empty, t.Exception?.InnerException);
			}
			_candleLoggerSource.LogInfo($"Requested candles are received[{t.IsFaulted}][{request}]");
		});
		this.LogInfo($"Requested candles subscription[{request}]");
	}

	/// <summary>
	/// Throws when the request is not active. Otherwise it removes the request and stops its live
	/// subscription while holding the lock.
	/// </summary>
	public void UnsubscribeCandles(OuterCandlesRequest request)
	{
		if (!_requests.TryGetValue(request, out _))
		{
			throw new InvalidOperationException($"{StringLookup.GetString(1062885688)}{request}");
		}

		if (!_requests.TryRemove(request, out _))
		{
			throw new InvalidOperationException(
				$"Request already exists for [{request}{StringLookup.GetString(1062885639)}");
		}

		lock (_dxdlbLocker)
		{
			_candleSubscriptionManager.UnsubscribeCandles(request);
		}

		this.LogInfo($"{StringLookup.GetString(1062885602)}{request}");
	}

	internal void EnqueueMarketEvent(IDxMarketEvent marketEvent)
	{
		Enqueue(marketEvent);
	}

	/// <summary>
	/// Builds one Contract per distinct SecurityId from the known securities; groups, exchanges and
	/// instruments are shared through the cache. A later security with an already-seen SecurityId
	/// is logged and skipped. Each contract's exchange goes into _exchanges. Throws if contracts
	/// already exist.
	/// </summary>
	private IReadOnlyList<Contract> CreateCandleContracts()
	{
		if (_contracts != null)
		{
			throw new InvalidOperationException(StringLookup.GetString(1062885577));
		}

		var series = new List<Contract>();

		InstrumentGroup rootInstrumentGroup = new() { Name = LoggerName, Id = LoggerName.GetHashCode() };

		var securities = Securities.CastToArray();

		var exchanges = new Dictionary<string, Exchange>();
		var cache = new InstrumentCache
		{
			groups = new(),
			parentGroup = rootInstrumentGroup,
			exchanges = exchanges,
			instruments = new()
		};

		var contractsDictionary = new Dictionary<string, Security>();

		foreach (var security in securities)
		{
			if (contractsDictionary.TryGetValue(security.SecurityId, out var existSecurity))
			{
				this.LogWarn("Duplicate contracts {@a} {@b}[{@c}]",
					security.SecurityId,
					security.ConnectorId,
					existSecurity.ConnectorId);
				continue;
			}

			contractsDictionary.Add(security.SecurityId, security);

			var instrument = GetInstrument(security, ref cache);

			var contract = new Contract
			{
				Identifier = new ContractIdentifier(security.ConnectorId),
				Code = security.Code,
				Instrument = instrument,
				Expiration = security.Expiration,
				TickSize = security.TickSize,
				TickCost = security.TickCost,
				LotSize = security.LotSize,
				MinLot = security.LotSize,
			};
			series.Add(contract);
			_exchanges.Add(security, contract.Instrument.Exchange);
		}

		return series.AsReadOnly();
	}

	/// <summary>
	/// Handles a live candle update. The request's aggregator decides whether it raises a full
	/// snapshot, a new candle, or both for the same update.
	/// </summary>
	private void ProcessCandleUpdate(CandleUpdate update)
	{
		if (!_requests.TryGetValue(update.GetRequest(), out var request))
		{
			this.LogDebug("Cannot find request");
			return;
		}

		var flags = request.ProcessEvent(update.GetCandle());

		if ((flags & CandleUpdateFlags.Snapshot) == CandleUpdateFlags.Snapshot)
		{
			if (CandlesSnapshot == null)
			{
				this.LogDebug("Error none subscribe");
			}

			var c1 = new OuterCandles(update.GetRequest(), request.ResultCandles);
			CandlesSnapshot?.Invoke(this, c1);
		}

		if ((flags & CandleUpdateFlags.NewCandle) == CandleUpdateFlags.NewCandle)
		{
			if (NewCandles == null)
			{
				this.LogDebug(StringLookup.GetString(1062886308));
			}

			NewCandles?.Invoke(this, new OuterCandles(update.GetRequest(), new List<VolumeCandle> { request.LastCandle }));
		}
	}

	/// <summary>
	/// Values below 1 are stored as 1, so 0 and -5 both become 1.
	/// </summary>
	public int DaysBackWithFullVolume
	{
		get => _daysBackWithFullVolume;
		set
		{
			_daysBackWithFullVolume = value;

			if (_daysBackWithFullVolume < 1)
			{
				_daysBackWithFullVolume = 1;
			}
		}
	}

	/// <summary>
	/// Plain requests are split and downloaded as they are. Aggregated requests make two sets of
	/// downloads: the full range at price level 0, and a detailed range covering the last
	/// DaysBackWithFullVolume days.
	/// </summary>
	internal async Task LoadCandlesAsync(OuterCandlesRequest request)
	{
		try
		{
			if (!request.AggregatedCandles)
			{
				var requestTasks = SplitRequestByType(request).Select(ExecuteCandleRequestAsync).ToList();

				await ProcessTasksInQueue(requestTasks);
				return;
			}

			if (!_exchanges.TryGetValue(request.Security, out var exchange))
			{
				throw new InvalidOperationException($"Cannot found exchange for security [{request.Security}]");
			}

			var stop = request.Stop ?? ToExchangeLocalTime(DateTime.UtcNow, request.Security, exchange);

			var time = DateTime.UtcNow;

			var depthStart = ToExchangeLocalTime(time.AddDays(-DaysBackWithFullVolume),
				request.Security,
				exchange);

			var lowStart = request.StartFrom;

			// Detail starts at the later of two times: DaysBackWithFullVolume before now, and
			// StartFrom. With 3 days back and a StartFrom 10 days back, it starts 3 days back. The
			// detail is dropped when its start falls after stop or more than 750 days (30 × 25)
			// ago.
			DateTime? dtStart = depthStart > lowStart ? depthStart : lowStart;

			if (dtStart.Value > stop)
			{
				dtStart = null;
			}
			time = DateTime.UtcNow;
			var lowDate = ToExchangeLocalTime(time.AddDays(-DAY_COUNT_MONTH * 25),
				request.Security,
				exchange);

			if (dtStart.HasValue && dtStart.Value < lowDate)
			{
				dtStart = null;
			}

			// Starts earlier than the fixed point built here, converted to exchange time, are
			// clamped to it for the price-level-0 request.
			var magicPriceStart = ToExchangeLocalTime(new DateTime(1970, 1, 2, 6, 0, 0, DateTimeKind.Utc),
				request.Security, exchange);

			var newRequest = request.CloneWithPriceLevel(0);
			if (request.StartFrom < magicPriceStart)
			{
				newRequest = newRequest.CloneWithRange(magicPriceStart);
				this.LogWarn($"Request exceeds [{request}] > [{newRequest}]");
			}

			var volumeTasks = SplitRequestByType(newRequest).ToList();

			IEnumerable<OuterCandlesRequest> detailedVolumeTasks;
			if (dtStart.HasValue)
			{
				var detailedRequest = request.CloneWithRange(dtStart.Value);
				detailedVolumeTasks = SplitRequestByType(detailedRequest).ToList();
			}
			else
			{
				detailedVolumeTasks = Enumerable.Empty<OuterCandlesRequest>();
			}

			// Full-range downloads are queued before detailed ones, so their readers are enqueued
			// first.
			var tasks = new List<Task<CandleCsvReader>>();

			tasks.AddRange(volumeTasks.Select(ExecuteCandleRequestAsync));
			tasks.AddRange(detailedVolumeTasks.Select(ExecuteCandleRequestAsync));

			await ProcessTasksInQueue(tasks);
		}
		catch (Exception exception)
		{
			_candleLoggerSource.LogError($"Request error {request}]", exception);
			throw;
		}

		// Waits for all downloads, then queues one reader per download in list order. Only the
		// last reader gets true as its third argument, and the loop stops after the first reader
		// that carries an error. WhenAll rethrows a failed download, which ends up in the catch
		// above.
		async Task ProcessTasksInQueue(List<Task<CandleCsvReader>> tasks)
		{
			await Task.WhenAll(tasks);

			foreach (var candlesTask in tasks)
			{
				var result = candlesTask.Result;
				Enqueue(new CandleCsvReader(request, result.GetStream(), candlesTask == tasks.Last(), result.Error));

				if (result.Error is not null)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Queues the request with a completion source, starts the drain loop and awaits the result
	/// that ClearRequestsAsync sets.
	/// </summary>
	internal async Task<CandleCsvReader> ExecuteCandleRequestAsync(OuterCandlesRequest request)
	{
		var taskCompletionSource = new TaskCompletionSource<CandleCsvReader>();
		_candleTasks.Enqueue((request, taskCompletionSource));
		ClearRequestsAsync();

		return await taskCompletionSource.Task;
	}

	/// <summary>
	/// Splits the range into chunks: 31 days for aggregated requests, otherwise the per-request
	/// limit minus one. A 30-minute HighLowLast request allows 60 days, so chunks are 59 days, and
	/// a 150-day range gives 0–59, 59–118 and 118–150, the last clipped by MinDate. A range within
	/// the limit is returned unchanged.
	/// </summary>
	private IEnumerable<OuterCandlesRequest> SplitRequestByType(OuterCandlesRequest request)
	{
		if (!_exchanges.TryGetValue(request.Security, out var exchange))
		{
			throw new InvalidOperationException($"Cannot found exchange for security [{request.Security}]");
		}

		var startFrom = request.StartFrom;
		var dtNow = request.Stop ?? ToExchangeLocalTime(DateTime.UtcNow, request.Security, exchange);

		var disSequence = (dtNow - startFrom).TotalDays;

		var maxDays = request.AggregatedCandles ? REQUEST_MAX_DAYS_MONTH : GetDxFeedMaxDaysPerRequest(request.CandleType, (int)request.Period) - 1;

		if (disSequence <= maxDays)
		{
			yield return request;
			yield break;
		}

		var dt = startFrom;
		while (dt < dtNow)
		{
			yield return request.CloneWithRange(dt, MinDate(dt.AddDays(maxDays), dtNow));

			dt = dt.AddDays(maxDays);
		}
	}

	/// <summary>
	/// Drains the download queue one item at a time. The flag admits a single runner, the rate
	/// limiter spaces the calls, and the result or error completes the waiting task. After each
	/// item the flag is released and the method calls itself again, continuing until the queue is
	/// empty.
	/// </summary>
	private async void ClearRequestsAsync()
	{
		// Returns when nothing is waiting or when another run holds the flag.
		if (_candleTasks.IsEmpty || Interlocked.CompareExchange(ref _queueFlag, 1, 0) != 0)
		{
			return;
		}

		try
		{
			if (!_candleTasks.TryDequeue(out var tuple))
			{
				return;
			}

			await _rateLimiter.WaitAsync(1, null);
			var (rqst, source) = tuple;
			try
			{
				var result = await RequestDxFeedCandlesAsync(rqst);
				source.SetResult(result);
			}
			catch (Exception exception)
			{
				source.SetException(exception);
			}
		}
		finally
		{
			Interlocked.CompareExchange(ref _queueFlag, 0, 1);

			ClearRequestsAsync();
		}
	}

	/// <summary>
	/// Downloads one candle chunk as gzip CSV into memory. It needs a token and rejects a Stop that
	/// is not after StartFrom, as well as an open-ended request whose start lies in the future. A
	/// null Stop means the range runs up to now.
	/// </summary>
	private async Task<CandleCsvReader> RequestDxFeedCandlesAsync(OuterCandlesRequest request)
	{
		if (string.IsNullOrWhiteSpace(_token))
		{
			throw new InvalidOperationException(StringLookup.GetString(1062880109));
		}

		// When Stop is null this comparison is false, so open-ended requests pass.
		if (request.Stop <= request.StartFrom)
		{
			throw new ArgumentException(
				$"{StringLookup.GetString(1062880043)}{request.StartFrom}{StringLookup.GetString(1062880012)}{request.Stop}");
		}

		if (!_exchanges.TryGetValue(request.Security, out var exchange))
		{
			throw new InvalidOperationException($"Cannot found exchange for security [{request.Security}]");
		}

		var startFrom = ToUtc(request.StartFrom);
		var stop = request.Stop.HasValue ? ToUtc(request.Stop.Value) : DateTime.UtcNow;

		if (!request.Stop.HasValue && startFrom > DateTime.UtcNow)
		{
			throw new ArgumentException(
				$"{StringLookup.GetString(1062879941)}{request}{StringLookup.GetString(1062879916)}{startFrom}{StringLookup.GetString(1062879903)}{stop}{StringLookup.GetString(1062881761)}");
		}

		var period = request.ToCandlePeriod();
		var alignment = AlignToSession ? StringLookup.GetString(1062879882) : string.Empty;
		var settlementCode = request.Security.GetSettlementCode(AvailableFeeds);
		var settlement = settlementCode.HasValue
			? $"{StringLookup.GetString(1062879857)}{settlementCode.Value}"
			: string.Empty;
		// The symbol is the connector id, followed by an optional settlement suffix chosen from
		// the granted feeds, then the period attributes.
		var symbol = string.Concat(request.Security.ConnectorId, settlement, FormatAttributes(period, request.PriceLevel));

		// Removing the literal T leaves yyyyMMddHH:mm:ss text, in UTC.
		var startDateTime = startFrom.ToString("yyyyMMddTHH:mm:ss").Replace("T", string.Empty);
		var stopDateTime = stop.ToString("yyyyMMddTHH:mm:ss").Replace("T", string.Empty);

		var uri = new Uri(CandleDataEndPoint!);
		uri = uri
			.AddParameter("compression", "gzip")
			.AddParameter("symbol", symbol)
			.AddParameter(StringLookup.GetString(1062879787), StringLookup.GetString(1062879764))
			.AddParameter(StringLookup.GetString(1062879746), StringLookup.GetString(1062880752))
			.AddParameter(StringLookup.GetString(1062880767), StringLookup.GetString(1062880725))
			.AddParameter("from", startDateTime)
			.AddParameter("to", stopDateTime);

		_candleLoggerSource.LogDebug("Trying to get {@URI} {@Request}", uri, request);

		// The header is replaced only when the token has changed, and pending requests on the
		// shared client are cancelled first.
		if (_httpClient.DefaultRequestHeaders.Authorization?.Parameter != _token)
		{
			_httpClient.CancelPendingRequests();
			_httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
		}

		var sw = Stopwatch.StartNew();

		try
		{
			var stream = await _httpClient.GetStreamAsync(uri);

			using (stream)
			{
				// The whole response is decompressed into memory and rewound, so the reader starts
				// at the first byte. An empty body is logged but still returned.
				var ms = new MemoryStream();
				var gz = new GZipStream(stream, CompressionMode.Decompress);
				using (gz)
				{
					await gz.CopyToAsync(ms, 1024 * 256);

					sw.Stop();

					ms.Position = 0;
					_candleLoggerSource.LogDebug(
						$"Successfully downloaded in {sw.Elapsed} for {ms.Length.ToHumanFormat()} {request}");

					if (ms.Length == 0)
					{
						_candleLoggerSource.LogWarn($"Got none data for {request}");
					}

					return new CandleCsvReader(request, ms, true, null);
				}
			}
		}
		catch (Exception ex)
		{
			// Any failure, HTTP errors included, is rethrown as a WebException whose message
			// carries the URI and the request.
			throw new WebException($"{ex.Message}[{uri}][{request}]");
		}

		DateTime ToUtc(DateTime dateTime) => ToExchangeUtcTime(dateTime, request.Security, exchange);

		// Two attribute texts map to fixed prefixes. Otherwise the attribute is written out, with
		// a price level only when it is nonzero, and the session-alignment part is added in every
		// case.
		string FormatAttributes(ICandleSymbolAttribute attribute, decimal priceLevel)
		{
			var attributeText = attribute.ToString();

			if (attributeText == StringLookup.GetString(1062885997))
			{
				return StringLookup.GetString(1062885954) + alignment + StringLookup.GetString(1062885960);
			}

			if (attributeText == StringLookup.GetString(1062885973))
			{
				return StringLookup.GetString(1062885936) + alignment + StringLookup.GetString(1062885960);
			}

			if (priceLevel == decimal.Zero)
			{
				return $"{StringLookup.GetString(1062885951)}{attribute}{alignment}{StringLookup.GetString(1062885960)}";
			}

			return $"{StringLookup.GetString(1062885951)}{attribute}{StringLookup.GetString(1062885924)}{priceLevel.ToInvariantString()}{alignment}{StringLookup.GetString(1062885960)}";
		}
	}

	/// <summary>
	/// Handles a downloaded chunk on the queue. An error raises an empty snapshot. Otherwise the
	/// batch is applied, and a reader without a header only reports progress. With a header,
	/// requests whose Stop is already past in UTC are closed, and the rest move on to live candle
	/// subscription.
	/// </summary>
	private void ProcessCandlesResponse(CandleCsvReader e)
	{
		var request = e.GetRequest();
		var exception = e.Error;

		if (exception != null)
		{
			_candleLoggerSource.LogError("Request candle failed.", exception);
			CandlesSnapshot?.Invoke(this, new OuterCandles(request, new List<VolumeCandle>()));
			return;
		}

		ApplyCandleBatch(e);

		if (!e.HasHeader())
		{
			ProgressChanged?.Invoke(this, request, request.StartFrom);
			return;
		}

		var security = request.Security;
		if (!_exchanges.TryGetValue(security, out var ex))
		{
			throw new InvalidOperationException($"Cannot found exchange for security [{security}]");
		}

		// A request that ends in the past needs no live updates, so it is unsubscribed here.
		var dtNow = request.Stop;
		if (dtNow.HasValue)
		{
			dtNow = request.Stop;
			if (ToExchangeUtcTime(dtNow.Value, security, ex) < DateTime.UtcNow)
			{
				UnsubscribeCandles(request);
				return;
			}
		}

		// The connection is set before each subscribe, so the current connection is always the one
		// used.
		lock (_dxdlbLocker)
		{
			_candleSubscriptionManager.SetNativeConnection(_nativeConnection!);
			_candleSubscriptionManager.SubscribeCandles(request);
		}
	}

	/// <summary>
	/// Feeds the chunk into the request's aggregator. Once the reader has a header, buffers are
	/// flushed and the full result is raised as a snapshot.
	/// </summary>
	private void ApplyCandleBatch(CandleCsvReader reader)
	{
		if (!_requests.TryGetValue(reader.GetRequest(), out var request))
		{
			_candleLoggerSource.LogDebug("Cannot find request");
			return;
		}

		request.ProcessBatch(reader);

		if (reader.HasHeader())
		{
			request.FlushBuffers();
			_candleLoggerSource.LogDebug($"Request complete {reader.GetRequest()}");

			if (CandlesSnapshot == null)
			{
				_candleLoggerSource.LogDebug("Error none subscribe");
			}

			var candles = new OuterCandles(reader.GetRequest(), request.ResultCandles);
			CandlesSnapshot?.Invoke(this, candles);
		}
	}

	private const int DAYS_COUNT_YEAR = 365;

	private const int DAY_COUNT_MONTH = 30;

	private const int REQUEST_DAYS_MAX = 1000;

	private const int REQUEST_MAX_DAYS_MONTH = 31;

	/// <summary>
	/// Longest span one download may cover. For HighLowLast it depends on period: under 60 minutes
	/// 60 days, under a day 365, under 30 days 1000, otherwise 10000. Tick-like types get 5 days,
	/// so 5-minute Trades gives 5 and SplitRequestByType uses 4-day chunks.
	/// </summary>
	public static int GetDxFeedMaxDaysPerRequest(CandleTypes candlesTypes, int periodMinutes)
	{
		return candlesTypes switch
		{
			CandleTypes.HighLowLast
				=> periodMinutes switch
				{
					var p when p < 60 => DAY_COUNT_MONTH * 2, // 60
					var p when p < 60 * 24 => DAYS_COUNT_YEAR * 1, // 365
					var p when p < 60 * 24 * 30 => REQUEST_DAYS_MAX, // 1000
					_ => REQUEST_DAYS_MAX * 10, // 10000
				},
			CandleTypes.Trades or CandleTypes.Quotes or CandleTypes.GroupQuotes
				or CandleTypes.TradesByMagicHandler or CandleTypes.MarketDepth => 5,
			_ => throw new ArgumentOutOfRangeException(
				$"Requst method not inited[{candlesTypes}][{periodMinutes}]"),
		};
	}

	/// <summary>
	/// Furthest total span a request may reach, checked in RequestCandles: 3650 days for intraday
	/// HighLowLast, 30000 for daily and longer, and 750 for tick-like types.
	/// </summary>
	public static int GetDxFeedAvailableDepth(CandleTypes candlesTypes, int periodMinutes)
	{
		return candlesTypes switch
		{
			CandleTypes.HighLowLast
				=> periodMinutes switch
				{
					var p when p < 60 * 24 => DAYS_COUNT_YEAR * 10, // 3650
					_ => DAY_COUNT_MONTH * 1000, // 30000
				},
			CandleTypes.Trades or CandleTypes.Quotes or CandleTypes.GroupQuotes
				or CandleTypes.TradesByMagicHandler or CandleTypes.MarketDepth => 750,
			_ => throw new ArgumentOutOfRangeException(
				$"Requst method not inited[{candlesTypes}][{periodMinutes}]"),
		};
	}

	private void Disconnect()
	{
		_nativeConnection!.Disconnect();
	}

	/// <summary>
	/// Returns the group for the security's exchange name and the Exchange for that exchange plus a
	/// hash of its trading hours. Securities on one exchange with different schedules get separate
	/// Exchange objects but share one group.
	/// </summary>
	private (Exchange Exchange, InstrumentGroup InstrumentGroup) GetExchange(Security security,
		ref InstrumentCache cache)
	{
		Exchange? exchange;
		var stindex =
			$"{security.Exchange}_{security.TradingHours.GetDeterministicHashCode().ToString(StringLookup.GetString(1062881048))}";

		if (!cache.groups.TryGetValue(security.Exchange, out var insti))
		{
			insti = new InstrumentGroup
			{
				Id = security.Exchange.GetHashCode(),
				Name = security.Exchange,
				ParentGroup = cache.parentGroup,
				ParentGroupId = cache.parentGroup.Id,
			};

			cache.groups.Add(security.Exchange, insti);
		}

		if (cache.exchanges.TryGetValue(stindex, out exchange))
		{
			return (exchange, insti);
		}

		exchange = new Exchange
		{
			Id = $"MOEX_{stindex}".GetHashCode(),
			Code = stindex,
			ExchangeCode = security.Exchange,
			Name = security.Exchange,
			Country = "Russia",
			ConvertTradeTimeToLocal = false,
		};

		try
		{
			// The parsed schedule sets the Windows time zone, converted from the Olson name where
			// possible, and adds the working times. A parse error is logged and the exchange is
			// kept with whatever was set before the error.
			var wh = GetScheduleParser().Parse(security.TradingHours);

			if (!string.IsNullOrWhiteSpace(wh.TimezoneName))
			{
				if (OlsonTimeZoneHelper.TryConvertOlsonTimeZoneToWindows(wh.TimezoneName,
					    out var windowsTimeZoneName))
				{
					exchange.TimeZone = windowsTimeZoneName;
				}
				else
				{
					this.LogWarn(
						$"Unable to convert olson timezone {wh.TimezoneName} to windows for exchange {security.Exchange}");
				}
			}

			foreach (var workingTime in wh.ToWorkingTimes())
			{
				exchange.WorkingTimes.Add(workingTime);
			}
		}
		catch (Exception exception)
		{
			this.LogError($"Unable to parse exchange schedule for [{security.TradingHours}]", exception);
		}

		cache.exchanges.Add(stindex, exchange);

		return (exchange, insti);
	}

	/// <summary>
	/// Options use the full security code, and instruments are shared by code and exchange. When an
	/// instrument already exists, its name is tidied: a name whose eighth-to-last character is a
	/// comma loses its last 8 characters, so 'Name,1234567' becomes 'Name', and a name shorter than
	/// 8 characters is replaced by the code.
	/// </summary>
	private Instrument GetInstrument(Security security, ref InstrumentCache cache)
	{
		var code = security.Code;
		if (security.Type == SecType.Option)
		{
			code = security.ToSecurityCode();
		}
		var tuple = GetExchange(security, ref cache);
		var exc = tuple.Exchange;

		var instrumentGroup = tuple.InstrumentGroup;

		var key = $"{code}_{security.Exchange}";

		if (!cache.instruments.TryGetValue(key, out var instrument))
		{
			instrument = new Instrument
			{
				Group = instrumentGroup,
				Exchange = exc,
				Code = code,
				DefaultScale = 1,
				Name = security.Instrument.IsNullOrWhiteSpace() ? code : security.Instrument,
				Type = security.ToInstrumentType()
			};

			cache.instruments.Add(key, instrument);
		}
		else
		{
			var name = instrument.Name;

			if ((name.Length > 8) && (name[name.Length - 8] == ','))
			{
				instrument.Name = name.Substring(0, name.Length - 8);
			}
			if (name.Length < 8)
			{
				instrument.Name = code;
			}
		}

		return instrument;
	}

	/// <summary>
	/// Returns the earlier date, or second when the two are equal.
	/// </summary>
	internal static DateTime MinDate(DateTime first, DateTime second)
	{
		return first < second ? first : second;
	}

	/// <summary>
	/// Lookups shared while contracts are built. It is passed by ref, but its fields are
	/// references, so additions are shared either way.
	/// </summary>
	private struct InstrumentCache
	{
		public Dictionary<string, InstrumentGroup> groups;

		public InstrumentGroup parentGroup;

		public Dictionary<string, Exchange> exchanges;

		public Dictionary<string, Instrument> instruments;
	}
}
