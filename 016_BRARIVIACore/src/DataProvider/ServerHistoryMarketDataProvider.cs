/*
 * Routes historical market-data requests to a prioritised set of market-data server sessions and
 * feeds their results back through the base provider's events. Server descriptions create or
 * update one MarketDataSession each, and every session wraps its own client. A request is wrapped
 * in a typed DataRequestItem and handed to the queue. Process then either parks it in
 * queueRequests or ends it at once. A session that reaches Ready, Failed or Wait fires a state
 * callback, which re-dispatches parked requests. tokenRequests records which request each busy
 * session is serving, and the heartbeat drives session reconnect and idle timeouts.
 */
namespace BRARIVIA.Core.DataProvider
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using BRARIVIA.Core.Candles;
	using BRARIVIA.Core.DataProvider.Requests;
	using BRARIVIA.Core.Models;
	using BRARIVIA.Core.Server;
	using Utils.Common;
	using Utils.Common.Collections;
	using Utils.Common.Collections.Synchronized;
	using Utils.Common.Logging;
	using Utils.Common.Network;
	using Utils.Common.Network.Client;
	using Utils.Common.Queue;

	public class ServerHistoryMarketDataProvider : BaseHistoryMarketDataProvider, IQueueProcessor, IServerHistoryMarketDataProvider
	{
		#region Fields
		/// <summary>
		/// Sessions kept sorted by ascending description priority; iteration goes through Cache, so
		/// sorting and adding do not disturb a running loop.
		/// </summary>
		private readonly SyncList<MarketDataSession> serverTokens = new();
		/// <summary>
		/// Requests accepted by Process that have not yet been finished; an item stays here while a
		/// session serves it and is removed when that session reports Ready.
		/// </summary>
		private readonly List<IRequestItem> queueRequests = new();
		/// <summary>
		/// Maps each Processing session to the item it is serving; Dictionary.Add in
		/// ActivateQueueRequest throws if a session is mapped twice.
		/// </summary>
		private readonly Dictionary<MarketDataSession, IRequestItem> tokenRequests = new();
		private readonly IQueue queue;
		private readonly IAuthClient authClient;
		private readonly Func<IQueue, IMarketDataClient> marketDataClientFactory;
		#endregion
		#region Constructors
		public ServerHistoryMarketDataProvider(IQueue queue, IAuthClient authClient, IServerDescriptionProvider serverDescriptionProvider, Func<IQueue, IMarketDataClient> marketDataClientFactory)
		{
			if (queue == null)
				throw new ArgumentNullException(nameof(queue));
			if (serverDescriptionProvider == null)
				throw new ArgumentNullException(nameof(serverDescriptionProvider));
			if (marketDataClientFactory == null)
				throw new ArgumentNullException(nameof(marketDataClientFactory));

			this.queue = queue;
			this.authClient = authClient;
			this.marketDataClientFactory = marketDataClientFactory;

			// Existing descriptions are replayed after subscribing, so sessions exist before the
			// first request arrives.
			serverDescriptionProvider.ServerDescriptionChanged += this.OnServerDescriptionChanged;
			foreach (var trade in serverDescriptionProvider.ServerDescriptions)
				this.OnServerDescriptionChanged(trade);

			// Registering makes this instance the processor for items it later passes to the
			// queue; OnDisposeManaged undoes it.
			queue.Register(this);

			this.LoggerName = nameof(ServerHistoryMarketDataProvider);
		}
		#endregion

		#region Protected methods
		protected override void OnDisposeManaged()
		{
			this.queue.UnRegister(this);
		}
		protected override void OnRequestMarketData(MarketDataRequest request)
		{
			// A caller-supplied id is kept; only the default value is replaced by a generated one.
			if (request.RequestId == default)
				request.RequestId = this.authClient.IdGenerator.GetLong();

			this.LogInfo($"OnRequestMarketData({nameof(request.RequestId)}: {request.RequestId}): {request}");

			// Requests are refused unless the main auth client is LoggedIn or LimitedConnection,
			// because sessions log in with its session token.
			if (this.authClient.State != ServerConnectorStates.LoggedIn && this.authClient.State != ServerConnectorStates.LimitedConnection)
				throw new InvalidOperationException("Connection is not established");

			var queueRequest = this.PopulateQueueRequest(request);
			this.queue.Process(this, queueRequest);
		}
		#endregion

		#region IQueueProcessor
		/// <summary>
		/// The heartbeat interval at which ProcessHeartbeat runs CheckTimeouts on every session.
		/// </summary>
		TimeSpan IQueueProcessor.HeartbeatTimeout => TimeSpan.FromSeconds(10);

		void IQueueProcessor.Process(IQueueItem token)
		{
			var httpHistoryMarketDataProviderRequest = (IRequestItem)token;

			// includeFailed is true here, so wait becomes true whenever at least one session
			// supports the request, even a failed one. The item is parked even when it was
			// activated at once, because the Ready handler removes it later.
			this.ProcessQueueRequest(httpHistoryMarketDataProviderRequest, true, out var wait, out _);

			if (wait)
				this.queueRequests.Add(httpHistoryMarketDataProviderRequest);
			else
				this.ProcessNewRequest(httpHistoryMarketDataProviderRequest);
		}

		void IQueueProcessor.ProcessHeartbeat()
		{
			foreach (var serverToken in this.serverTokens.Cache)
				serverToken.CheckTimeouts();
		}
		#endregion

		#region Private methods

		private void OnServerDescriptionChanged(ServerDescription serverDescription)
		{
			if (serverDescription.Type != ServerTypes.MarketData)
				return;

			// Sessions are matched by description Id; a known Id only swaps the description, which
			// may force a reconnect to a new endpoint.
			var serverToken = this.serverTokens.Cache.FirstOrDefault(trade => trade.CurrentDescription().Id == serverDescription.Id);
			if (serverToken == null)
			{
				var marketDataClient = this.marketDataClientFactory(this.queue);
				marketDataClient.SetParentLoggerSource(this);
				// The token is read lazily, so every connect uses the auth client's current
				// session token.
				marketDataClient.GetSessionToken = () => this.authClient.SessionToken;
				serverToken = new MarketDataSession(marketDataClient, serverDescription);
				serverToken.AddStateChangedHandler(this.OnMarketDataProviderTokenStateChanged);
				this.serverTokens.Add(serverToken);
			}
			else
				serverToken.UpdateDescription(serverDescription);

			// Re-sorted after every change because a new description may carry a different
			// priority.
			this.serverTokens.Sort(PriorityComparer.GetInstance());
		}

		private void OnMarketDataProviderTokenStateChanged(MarketDataSession serverToken, SessionState state)
		{
			switch (state)
			{
				case SessionState.Wait:
					this.OnHistoryMarketDataClientWait(serverToken);
					break;
				case SessionState.Ready:
					this.OnHistoryMarketDataClientReady(serverToken);
					break;
				case SessionState.Failed:
					this.OnHistoryMarketDataClientFailed(serverToken);
					break;
				case SessionState.LoginFailed:
					this.OnHistoryMarketDataClientLoginFailed(serverToken);
					break;
				case SessionState.Processing:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(state), state, null);
			}
		}

		private void OnHistoryMarketDataClientWait(MarketDataSession serverToken)
		{
			// The session's item stays in queueRequests and is picked up again by a later flush.
			this.tokenRequests.Remove(serverToken);
		}

		private void OnHistoryMarketDataClientReady(MarketDataSession serverToken)
		{
			// The finished item is removed from both collections before the flush, so it is not
			// dispatched again.
			var queueRequest = this.tokenRequests.TryGetAndRemove(serverToken);
			if (queueRequest != null)
			{
				this.LogInfo("Request is ready for process{0}, RequestId: {1}", !queueRequest.Request.IsCancelled() ? string.Empty : " (REMOVED)", queueRequest.Request.RequestId);
				this.queueRequests.Remove(queueRequest);
			}

			this.QueueRequestsFlush();
		}

		private void OnHistoryMarketDataClientFailed(MarketDataSession serverToken)
		{
			var queueRequest = this.tokenRequests.TryGetAndRemove(serverToken);
			if (queueRequest != null)
			{
				this.LogWarn("Request failed. RequestId: {0}", queueRequest.Request.RequestId);
				// The failed item is retried first on non-failed sessions; if one took it, is busy
				// or is waiting, the general flush is skipped.
				this.ProcessQueueRequest(queueRequest, false, out var wait, out _);
				if (wait)
					return;
			}

			// null means nothing was queued, true means at least one item was activated, and false
			// means items are queued but none could start.
			var hasValidTokenRequest = this.QueueRequestsFlush(); 
			if (hasValidTokenRequest == false)
				this.LogWarn("All market data clients failed, but trades requests is empty");
		}

		private void OnHistoryMarketDataClientLoginFailed(MarketDataSession serverToken)
		{
			var queueRequest = this.tokenRequests.TryGetAndRemove(serverToken);
			if (queueRequest != null)
				this.LogWarn("Request failed. RequestId: {0}", queueRequest.Request.RequestId);

			this.LogWarn("All market data clients failed, but trades requests is empty");
			// A login failure on a market-data server triggers a reconnect of the main auth
			// client, which presumably renews the session token.
			this.authClient.Reconnect();
		}

		private bool? QueueRequestsFlush()
		{
			var serverTokenHasValidRequests = default(bool);

			if (this.queueRequests.Count == 0)
			{
				this.LogInfo("All market data providers is busy, but request queue is empty");
				return default;
			}

			// Iterates a copy because ActivateQueueRequest removes cancelled items from
			// queueRequests.
			var requestsCopy = this.queueRequests.ToArray();

			foreach (var httpHistoryMarketDataProviderRequest in requestsCopy)
			{
				// The second out parameter is activated, so the local named wait counts
				// activations, not waits.
				this.ProcessQueueRequest(httpHistoryMarketDataProviderRequest, false, out _, out var wait);

				if (wait)
					serverTokenHasValidRequests = true;
			}
			return serverTokenHasValidRequests;
		}

		/// <summary>
		/// Walks the supporting sessions in sort order and stops at the first that decides the
		/// outcome. Wait stops the walk without activating, Processing leaves the request queued,
		/// and Ready starts it. Failed sessions are skipped when includeFailed is false, but
		/// LoginFailed sessions are never skipped. wait reports that some eligible session was
		/// seen.
		/// </summary>
		private void ProcessQueueRequest(IRequestItem httpHistoryMarketDataProviderRequest, bool includeFailed, out bool wait, out bool activated)
		{
			var serverTokens = SortServerTokens(httpHistoryMarketDataProviderRequest);
			wait = false;
			activated = false;
			foreach (var serverToken in serverTokens)
			{
				// Failed sessions are only considered on first submission; re-dispatch avoids them
				// until CheckTimeouts returns them to Ready.
				if (includeFailed == false && serverToken.GetState() == SessionState.Failed)
					continue;

				wait = true;

				var tokenState = serverToken.GetState();
				if (tokenState == SessionState.Wait)
					break;
				if (tokenState == SessionState.Processing)
					return;

				if (serverToken.GetState() == SessionState.Ready)
				{
					activated = this.ActivateQueueRequest(serverToken, httpHistoryMarketDataProviderRequest);
					return;
				}
			}
		}

		private bool ActivateQueueRequest(MarketDataSession serverToken, IRequestItem httpHistoryMarketDataProviderRequest)
		{
			var request = httpHistoryMarketDataProviderRequest.Request;

			// A cancelled request is finished locally with begin, empty data and end, so listeners
			// still see completion.
			if (request.IsCancelled() == false)
			{
				this.LogInfo("Request is activated, RequestId: {0}, Request: {1}", request.RequestId, request);

				this.tokenRequests.Add(serverToken, httpHistoryMarketDataProviderRequest);
				serverToken.Start(httpHistoryMarketDataProviderRequest);
				return true;
			}

			this.LogWarn("Request is removed, RequestId: {0}, Request: {1}", request.RequestId, request);

			this.queueRequests.Remove(httpHistoryMarketDataProviderRequest);
			httpHistoryMarketDataProviderRequest.InvokeBeginData();
			httpHistoryMarketDataProviderRequest.RaiseNewData(Array.Empty<IEntity>());
			httpHistoryMarketDataProviderRequest.InvokeEndData();
			return false;
		}

		private void ProcessNewRequest(IRequestItem httpHistoryMarketDataProviderRequest)
		{
			var request = httpHistoryMarketDataProviderRequest.Request;

			this.LogWarn($"ProcessNewRequest, got unsupported Contract: {request.Contract}, type: {request.Contract.Type}, RequestId: {request.RequestId}, Skip processing");

			this.queueRequests.Remove(httpHistoryMarketDataProviderRequest);
			httpHistoryMarketDataProviderRequest.InvokeEndData();
		}

		private IRequestItem PopulateQueueRequest(MarketDataRequest request)
		{
			// Case order matters, because the first matching type wins. Each item pairs a data
			// callback with an optional progress callback that receives the last entity's time.
			IRequestItem queueRequest = request switch
			{
				BigTradesMarketDataRequest bigTradesRequest
					=> new DataRequestItem<BigTrade>(bigTradesRequest, this.RaiseNewBigTrades, (_, trade) => this.RaiseProgressChanged(bigTradesRequest, trade.Time)),
				AgressiveTradesMarketDataRequest agressiveTradesRequest
					=> new DataRequestItem<BigTrade>(agressiveTradesRequest, this.RaiseNewBigTrades, (_, trade) => this.RaiseProgressChanged(agressiveTradesRequest, trade.Time)),
				AllPricesMarketDataRequest allPricesRequest
					=> new DataRequestItem<VolumeCandle>(allPricesRequest, (_, candles) => this.RaiseNewAllPrices(allPricesRequest, candles.FirstOrDefault() ?? new VolumeCandle())),
				CandlesMarketDataRequest candlesRequest
					=> new DataRequestItem<VolumeCandle>(candlesRequest, this.RaiseNewCandles, (_, candle) => this.RaiseProgressChanged(candlesRequest, candle.OpenTime)),
				LastTradeMarketDataRequest lastTradeRequest
					=> new DataRequestItem<Trade>(lastTradeRequest, (_, trades) => this.RaiseNewLastTrade(lastTradeRequest, trades.FirstOrDefault())),
				MarketDepthsRequest marketDepthsRequest
					=> new DataRequestItem<MarketDepth>(marketDepthsRequest, this.RaiseNewMarketDepths, (_, mt) => this.RaiseProgressChanged(marketDepthsRequest, mt.Time)),
				TradesRequest tradesRequest
					=> new DataRequestItem<Trade>(tradesRequest, this.RaiseNewTrades, (_, trade) => this.RaiseProgressChanged(tradesRequest, trade.Time)),
				_ => throw new ArgumentOutOfRangeException("Market data request", request.GetTypeName(), null)
			};

			queueRequest.BeginDataHandler = this.RaiseBeginData;
			queueRequest.EndDataHandler = this.RaiseEndData;
			return queueRequest;
		}

		/// <summary>
		/// Orders sessions by priority times a state factor, ascending. With priority 2 Processing
		/// the key is 0.02, with priority 1 Ready it is 1, and with priority 1 Failed it is 100.
		/// Busy sessions therefore come first, which makes ProcessQueueRequest keep the request
		/// queued rather than use a Ready session with a worse key.
		/// </summary>
		private IEnumerable<MarketDataSession> SortServerTokens(IRequestItem httpHistoryMarketDataProviderRequest)
		{
			return from serverToken in this.serverTokens.Cache
				   where serverToken.IsRequestSupported(httpHistoryMarketDataProviderRequest)
				   orderby serverToken.CurrentDescription().Priority * (serverToken.GetState() switch
				   {
					   SessionState.Wait or SessionState.Failed or SessionState.LoginFailed => 100,
					   SessionState.Ready => 1,
					   SessionState.Processing => 0.01M,
					   _ => 1,
				   })
				   select serverToken;
		}
		#endregion

		#region Nested
		/// <summary>
		/// Provider-side session states. Ready and Processing describe availability, Failed and
		/// LoginFailed wait out a reconnect timeout, and Wait follows repeated connection errors.
		/// </summary>
		private enum SessionState
		{
			Wait,
			Ready,
			Processing,
			Failed,
			LoginFailed
		}

		/// <summary>
		/// Drives one market-data client through connect, login, send and receive for one request
		/// at a time. It reports its availability through ChangeState to the provider's handler.
		/// </summary>
		private class MarketDataSession
		{
			#region Fields
			/// <summary>
			/// Idle limit in CheckTimeouts: an open connection with a completed request and no
			/// event for this long is closed.
			/// </summary>
			private readonly TimeSpan waitBeforeReconnectOnError = TimeSpan.FromSeconds(60);
			/// <summary>
			/// Time a session stays Failed after its first connection error before CheckTimeouts
			/// returns it to Ready.
			/// </summary>
			private readonly TimeSpan waitBeforeReconnectOnUnavailability = TimeSpan.FromSeconds(60);
			/// <summary>
			/// Time a session stays LoginFailed before CheckTimeouts returns it to Ready.
			/// </summary>
			private readonly TimeSpan waitForRequestBeforeReconnect = TimeSpan.FromSeconds(20);
			private readonly IMarketDataClient marketDataClient;
			#endregion
			#region Variables
			private ServerDescription serverDescription;
			private SessionState state = SessionState.Ready;
			private IRequestItem activeRequest;
			private DateTime lastEvent;
			private DateTime lastFailed = DateTime.MinValue;
			private TimeSpan lastReconnectTimeout;
			/// <summary>
			/// Set when a request has ended and cleared by Start; only then does CheckTimeouts
			/// close idle connections.
			/// </summary>
			private bool hasRequest;
			private bool lastLoginFailed;
			/// <summary>
			/// Counts errors since the last Start. The first error gives Failed, and any later
			/// error before the next Start gives Wait.
			/// </summary>
			private int connectionErrors;
			private Action<MarketDataSession, SessionState> stateChanged;
			#endregion

			#region Constructors
			public MarketDataSession(IMarketDataClient marketDataClient, ServerDescription serverDescription)
			{
				if (marketDataClient == null) throw new ArgumentNullException(nameof(marketDataClient));
				if (serverDescription == null) throw new ArgumentNullException(nameof(serverDescription));

				this.marketDataClient = marketDataClient;
				this.marketDataClient.EndPoint = serverDescription.EndPoint.ToEndPoint();
				this.marketDataClient.UseCompression = serverDescription.IsCompressionSupported;
				this.marketDataClient.LoggerName = serverDescription.Name;
				this.marketDataClient.StateChanged += this.OnMarketDataClientStateChanged;
				this.marketDataClient.Disconnected += this.OnMarketDataClientDisconnected;
				this.marketDataClient.ConnectionError += this.OnMarketDataClientConnectionError;
				this.marketDataClient.BeginData += this.OnMarketDataClientBeginData;
				this.marketDataClient.EndData += this.OnMarketDataClientEndData;
				this.marketDataClient.NewData += this.OnMarketDataClientNewData;
				this.state = SessionState.Ready;
				// The first call always assigns, because the field starts null. UpdateConnection
				// then sees the endpoint set just above and does nothing.
				this.UpdateDescription(serverDescription);
			}
			#endregion
			#region Public methods
			public ServerDescription CurrentDescription()
			{
				return this.serverDescription;
			}

			public void UpdateDescription(ServerDescription serverDescription)
			{
				// Reference comparison, so an equal but new description object is still stored and
				// its endpoint rechecked.
				if (ReferenceEquals(this.serverDescription, serverDescription))
					return;
				this.serverDescription = serverDescription;

				this.UpdateConnection();
			}

			public SessionState GetState()
			{
				return this.state;
			}

			private void ChangeState(SessionState newState)
			{
				// Repeated states raise no callback, so provider handlers run only on real
				// transitions.
				if (this.state == newState)
					return;
				this.state = newState;

				this.stateChanged?.Invoke(this, newState);
			}

			public void AddStateChangedHandler(Action<MarketDataSession, SessionState> handler)
			{
				this.stateChanged += handler;
			}

			public void RemoveStateChangedHandler(Action<MarketDataSession, SessionState> handler)
			{
				this.stateChanged -= handler;
			}

			public bool IsRequestSupported(IRequestItem requestItem)
			{
				var marketDataRequest = requestItem.Request;
				// Derived request types must precede BaseBigTradesMarketDataRequest, although all
				// three map to BigTrades here.
				var type = marketDataRequest switch
				{
					AllPricesMarketDataRequest _ => SubscriptionTypes.AllPrices,
					AgressiveTradesMarketDataRequest _ => SubscriptionTypes.BigTrades,
					BigTradesMarketDataRequest _ => SubscriptionTypes.BigTrades,
					BaseBigTradesMarketDataRequest _ => SubscriptionTypes.BigTrades,
					CandlesMarketDataRequest _ => SubscriptionTypes.VolumeCandles,
					LastTradeMarketDataRequest _ => SubscriptionTypes.LastTrade,
					MarketDepthsRequest _ => SubscriptionTypes.Quotes,
					TradesRequest _ => SubscriptionTypes.Prints,
					_ => throw new ArgumentOutOfRangeException("marketDataRequest", marketDataRequest.GetTypeName(), null)
				};

				return this.CurrentDescription().SupportedMarketDataTypes.IsSupported(marketDataRequest.Contract, type);
			}

			public void Start(IRequestItem httpToken)
			{
				if (httpToken == null) throw new ArgumentNullException(nameof(httpToken));


				// Failure bookkeeping is reset per request, so the error count and the
				// login-failure guard apply only to this request.
				this.lastFailed = DateTime.MinValue;
				this.connectionErrors = 0;
				this.hasRequest = false;
				this.activeRequest = httpToken;
				this.ChangeState(SessionState.Processing);
				this.FlushState();
			}

			public void CheckTimeouts()
			{
				var now = DateTime.Now;

				/* Check Failed or ReconnectTimeout is reached */
				if (this.GetState() is SessionState.Failed or SessionState.LoginFailed)
				{
					// Check if Reconnect Timeout reached
					if (now - this.lastFailed > this.lastReconnectTimeout)
					{
						this.lastLoginFailed = false;
						this.ChangeState(SessionState.Ready);
					}
				}

				if (this.hasRequest == false)
					return;
				if (this.marketDataClient.ConnectionState != ConnectionStates.Open)
					return;
				if (now - this.lastEvent <= this.waitBeforeReconnectOnError)
					return;

				this.CloseConnection();
			}
			#endregion
			#region Private methods
			private void UpdateConnection()
			{
				// Nothing to do if the endpoint is unchanged or the client is already closed; the
				// new endpoint is applied on the next OpenConnection.
				if (this.marketDataClient.EndPoint.IsEqualTo(this.CurrentDescription().EndPoint))
					return;
				if (this.marketDataClient.ConnectionState == ConnectionStates.Closed)
					return;

				this.marketDataClient.LogInfo("Config changed, Close connection: {0}", this.CurrentDescription().EndPoint);
				// The later Disconnected event notices the endpoint mismatch and reconnects
				// through FlushState.
				this.marketDataClient.Disconnect();
			}

			private void FlushState()
			{
				// Any client state other than LoggedOut, LoggedIn, LimitedConnection or
				// LoginFailed throws.
				switch (this.marketDataClient.State)
				{
					case ServerConnectorStates.LoggedOut:
						this.OpenConnection();
						break;
					case ServerConnectorStates.LoggedIn:
					case ServerConnectorStates.LimitedConnection:
						this.OnMarketDataClientLoggedIn();
						break;
					case ServerConnectorStates.LoginFailed:
						this.OnMarketDataClientLoginFailed();
						break;
					default:
						throw new ArgumentOutOfRangeException("AuthClient.ConnectionState", this.marketDataClient.ConnectionState, string.Empty);
				}
			}

			private void OpenConnection()
			{
				// Endpoint and compression are re-read here, so a description updated while
				// disconnected takes effect on connect.
				this.marketDataClient.EndPoint = this.CurrentDescription().EndPoint.ToEndPoint();
				this.marketDataClient.UseCompression = this.CurrentDescription().IsCompressionSupported;
				this.marketDataClient.Connect();
			}

			private void CloseConnection()
			{
				this.marketDataClient.Disconnect();
			}

			private void OnMarketDataClientStateChanged(ServerConnectorStates serverConnectorStates)
			{
				// Other client states are ignored; disconnects and errors arrive through their own
				// events.
				switch (serverConnectorStates)
				{
					case ServerConnectorStates.LimitedConnection:
					case ServerConnectorStates.LoggedIn:
						this.OnMarketDataClientConnectedLoggedIn();
						break;
					case ServerConnectorStates.LoginFailed:
						this.OnMarketDataClientLoginFailed();
						break;
				}
			}

			private void OnMarketDataClientConnectedLoggedIn()
			{
				this.FlushState();
			}

			private void OnMarketDataClientDisconnected()
			{
				if (!this.marketDataClient.EndPoint.IsEqualTo(this.CurrentDescription().EndPoint))
				{
					this.LogInfo("OnMarketDataClientDisconnected: Endpoint is changed, Reconnect to new endpoint");
					this.FlushState();
					return;
				}

				// After a counted error or a login failure the disconnect was caused by
				// CloseConnection, so the state set by that path is kept.
				if (this.connectionErrors == 0 && !this.lastLoginFailed)
				{
					// A disconnect while a request is still running is handled as a connection error.
					if (this.activeRequest != null)
					{
						this.OnMarketDataClientConnectionError(null);
						return;
					}
					this.ChangeState(SessionState.Ready);
				}
			}

			private void OnMarketDataClientConnectionError(Exception exception)
			{
				this.connectionErrors++;
				this.activeRequest = null;
				// CloseConnection here can raise Disconnected again, but connectionErrors is
				// already 1, so that event is ignored.
				if (this.connectionErrors == 1)
				{
					this.CloseConnection();
					this.lastFailed = DateTime.Now;
					this.lastReconnectTimeout = this.waitBeforeReconnectOnUnavailability;
					this.ChangeState(SessionState.Failed);
					return;
				}

				this.ChangeState(SessionState.Wait);
			}

			private void OnMarketDataClientLoginFailed()
			{
				// Sets lastLoginFailed so the Disconnected event caused by CloseConnection does
				// not turn into a connection error.
				this.activeRequest = null;
				this.lastLoginFailed = true;
				this.lastFailed = DateTime.Now;
				this.lastReconnectTimeout = this.waitForRequestBeforeReconnect;
				this.CloseConnection();
				this.ChangeState(SessionState.LoginFailed);
			}

			/// <summary>
			/// Runs once the client is logged in. It sends the pending request, or, if that request
			/// was cancelled meanwhile, completes it empty and frees the session.
			/// </summary>
			private void OnMarketDataClientLoggedIn()
			{
				if (this.activeRequest != null)
				{
					var request = this.activeRequest.Request;
					if (request.IsCancelled() == false)
					{
						this.marketDataClient.LogInfo("Send request, RequestId: {0}", request.RequestId);
						this.marketDataClient.Send(request);
					}
					else
					{
						this.marketDataClient.LogInfo("Request is removed, Skip. RequestId: {0}", request.RequestId);
						this.activeRequest.InvokeBeginData();
						this.activeRequest.RaiseNewData(Array.Empty<IEntity>());
						this.activeRequest.InvokeEndData();

						this.ChangeState(SessionState.Ready);
					}
				}
				else
					this.ChangeState(SessionState.Ready);
			}

			private void OnMarketDataClientBeginData(MarketDataRequest marketDataRequest)
			{
				this.lastEvent = DateTime.Now;
				this.marketDataClient.LogInfo("RequestId: {0}", marketDataRequest.RequestId);
				this.activeRequest.InvokeBeginData();
			}

			private void OnMarketDataClientNewData(MarketDataRequest marketDataRequest, IReadOnlyCollection<IEntity> entities)
			{
				if (marketDataRequest.IsCancelled() == false)
				{
					this.lastEvent = DateTime.Now;
					this.activeRequest.RaiseNewData(entities);
				}
				else if (this.activeRequest != null)
				{
					this.OnMarketDataClientEndData(marketDataRequest);
					this.CloseConnection();
				}
			}

			private void OnMarketDataClientEndData(MarketDataRequest marketDataRequest)
			{
				this.lastEvent = DateTime.Now;
				// Enables the idle-connection check in CheckTimeouts.
				this.hasRequest = true;
				this.marketDataClient.LogInfo("RequestId: {1}{0}, ReceivedItems: {2}",
					!marketDataRequest.IsCancelled() ? string.Empty : " (REMOVED)",
					marketDataRequest.RequestId,
					this.activeRequest.ReceivedCount);
				if (marketDataRequest.IsCancelled() == false)
				{
					// If no update received, send an empty update
					if (this.activeRequest.ReceivedCount == 0 && this.activeRequest.HasEndedData == false)
						this.activeRequest.RaiseNewData(Array.Empty<IEntity>());
				}

				this.activeRequest.InvokeEndData();
				this.activeRequest = null;

				// notify that token is ready for new requests
				this.ChangeState(SessionState.Ready);
			}
			#endregion
		}

		/// <summary>
		/// Queue item that carries one request, counts what was delivered, and forwards begin, data
		/// and end to the provider's handlers.
		/// </summary>
		private interface IRequestItem : IQueueItem
		{
			MarketDataRequest Request { get; }
			int ReceivedCount { get; }
			bool HasEndedData { get; }

			Action<MarketDataRequest> BeginDataHandler { get; set; }
			Action<MarketDataRequest> EndDataHandler { get; set; }
			void InvokeBeginData();
			void RaiseNewData(IReadOnlyCollection<IEntity> entities);
			void InvokeEndData();
		}

		/// <summary>
		/// Typed request item: the untyped entity batches from the client are filtered to T0 for
		/// the data callback.
		/// </summary>
		private class DataRequestItem<T0> : IRequestItem
			where T0 : IEntity
		{
			#region Variables
			private readonly Action<MarketDataRequest, IEnumerable<T0>> processNewData;
			private readonly Action<MarketDataRequest, T0> processTime;
			private readonly MarketDataRequest request;
			private int receivedCount;
			private bool hasEndedData;
			private Action<MarketDataRequest> beginDataHandler;
			private Action<MarketDataRequest> endDataHandler;
			#endregion
			#region Properties
			public MarketDataRequest Request => this.request;
			public int ReceivedCount => this.receivedCount;
			public bool HasEndedData => this.hasEndedData;

			public Action<MarketDataRequest> BeginDataHandler
			{
				get => this.beginDataHandler;
				set => this.beginDataHandler = value;
			}
			public Action<MarketDataRequest> EndDataHandler
			{
				get => this.endDataHandler;
				set => this.endDataHandler = value;
			}
			#endregion
			#region Constructors
			public DataRequestItem(MarketDataRequest marketDataRequest, Action<MarketDataRequest, IEnumerable<T0>> processNewData, Action<MarketDataRequest, T0> processTime = null)
			{
				this.request = marketDataRequest;
				this.processNewData = processNewData;
				this.processTime = processTime;
			}
			#endregion
			#region Public methods
			public void InvokeBeginData()
			{
				var beginData = this.BeginDataHandler;
				beginData?.Invoke(this.Request);
			}

			public void RaiseNewData(IReadOnlyCollection<IEntity> entities)
			{
				// Marks that a data call happened, even with an empty batch;
				// OnMarketDataClientEndData uses this to avoid a second empty call.
				this.hasEndedData = true;
				// Counts every entity, including ones that are not T0. A batch of three trades
				// adds 3, and progress is reported with the third trade.
				this.receivedCount += entities.Count;
				this.processNewData(this.Request, entities.OfType<T0>());
				if (entities.Count > 0)
					this.processTime?.Invoke(this.Request, (T0)entities.LastOrDefault());
			}

			public void InvokeEndData()
			{
				var endData = this.EndDataHandler;
				endData?.Invoke(this.Request);
			}
			#endregion
		}

		/// <summary>
		/// Orders sessions by ascending description priority only, ignoring state; SortServerTokens
		/// adds the state weighting per request.
		/// </summary>
		private class PriorityComparer : IComparer<MarketDataSession>
		{
			#region Variables
			private static readonly PriorityComparer instance = new();
			#endregion

			#region Public methods
			public static PriorityComparer GetInstance()
			{
				return instance;
			}

			public int Compare(MarketDataSession x, MarketDataSession y)
			{
				return x.CurrentDescription().Priority.CompareTo(y.CurrentDescription().Priority);
			}
			#endregion
		}
		#endregion
	}
}
