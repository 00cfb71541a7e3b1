/*
 * Wraps a SignalR hub connection to a streaming exchange API: it starts the connection,
 * authenticates by signing a challenge from the server, and then makes hub invocations that
 * subscribe to market summaries, account balance, per-security state and orders. Pushed messages
 * arrive as base64 text of deflate-compressed JSON. They are decoded, deserialized and passed to
 * multicast handler fields that callers fill through the Add/Remove methods. The subscription
 * methods are hub invocations, so they need the connection that ConnectAsync starts.
 * StopInBackground stops the connection and detaches the hub handlers on a thread-pool task.
 */
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Http;
using Microsoft.AspNet.SignalR.Client.Transports;
using OBVENO.DataFeedsCore;
using BRARIVIA.Bittrex.SignalR.Model;
using Utils.Common.Logging;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StringExtensions = Utils.Common.StringExtensions;

// ReSharper disable UseObjectOrCollectionInitializer

internal sealed class BittrexHubClient : BaseLoggerSource
{
	/// <summary>
	/// Created once in the constructor and never replaced, so every event wiring and hub proxy
	/// below belongs to this single connection.
	/// </summary>
	private readonly HubConnection _connection;

	private readonly IHubProxy _hubProxy;

	/// <summary>
	/// Registrations returned by IHubProxy.On; disposing them in CloseConnection detaches the four
	/// push handlers from the proxy.
	/// </summary>
	private readonly IDisposable _exchangeMarketsSubscription;

	private readonly IDisposable _exchangeStateSubscription;

	private readonly IDisposable _accountBalanceSubscription;

	private readonly IDisposable _accountOrdersSubscription;

	private readonly string _apiKey;

	private readonly string _secretKey;

	/// <summary>
	/// Multicast handler fields, changed only through the compare-and-swap loops below and read
	/// once per raise with ?.Invoke, so a handler removed concurrently cannot cause a null
	/// dereference.
	/// </summary>
	private Action _onConnected;

	private Action _onClosed;

	private Action<Exception> _onError;

	private Action<ExchangeStateResponse> _onExchangeStateUpdated;

	private Action<AllMarketsSummariesResponse> _onAllMarketsUpdated;

	private Action<BalanceModelResponse> _onAccountBalanceUpdated;

	private Action<OrderModelResponse> _onAccountOrderUpdated;

	/// <summary>
	/// Tracks subscriptions per security; SubscribeSecurity acts only on the type its Add call
	/// returns.
	/// </summary>
	private readonly SubscriptionCounter<Security> _subscriptions = new();

	/// <summary>
	/// Initializes a new instance of the <see cref="BittrexHubClient"/> class.
	/// </summary>
	/// <param name="hubUrl">Bittrex Hub Url</param>
	/// <param name="apiKey">From your Bittrex settings page</param>
	/// <param name="secretKey">From your Bittrex settings page</param>
	public BittrexHubClient(string hubUrl, string apiKey, string secretKey)
	{
		// A null hubUrl is rejected here, while the keys are also rejected when empty or
		// whitespace, all with ArgumentNullException.
		if (hubUrl == null)
		{
			throw new ArgumentNullException(nameof (hubUrl));
		}

		if (StringExtensions.IsNullOrWhiteSpace(apiKey))
		{
			throw new ArgumentNullException(nameof (apiKey));
		}

		if (StringExtensions.IsNullOrWhiteSpace(secretKey))
		{
			throw new ArgumentNullException(nameof (secretKey));
		}

		_apiKey = apiKey;
		_secretKey = secretKey;
		// Connection events are wired before Start so that state changes and errors during the
		// first connect are logged and forwarded.
		_connection = new HubConnection(hubUrl);
		_connection.StateChanged += ConnectionOnStateChanged;
		_connection.Reconnecting += () => LoggerHelper.LogInfo(this, "Bittrex Connection. WebSocketClient {0}. Reconnecting");
		_connection.Reconnected += () => LoggerHelper.LogInfo(this, "Bittrex Connection. WebSocketClient {0}. Reconnected");
		_connection.Received += ConnectionOnReceived;
		_connection.Error += ConnectionOnError;
		_connection.ConnectionSlow += ConnectionOnConnectionSlow;
		_connection.Closed += ConnectionOnClosed;

		// The SignalR client allows hub proxies and their method handlers to be created only
		// before the connection starts, so this has to happen in the constructor and not in
		// ConnectAsync.
		_hubProxy = _connection.CreateHubProxy("c3");

		// Each registration routes a server call with that method name and one string argument to
		// its handler, which decodes the string before raising the matching handler field.
		_exchangeMarketsSubscription = _hubProxy.On<string>("uA", HandleExchangeMarketsSummaries);
		_exchangeStateSubscription = _hubProxy.On<string>("uE", HandleExchangeState);
		// Balance pushes go through the generic decoder with OnAccountBalanceUpdated as the
		// target, which reads _onAccountBalanceUpdated only when the message arrives.
		_accountBalanceSubscription = _hubProxy.On<string>("uB", d => HandleAccountBalance<BalanceModelResponse>(d, OnAccountBalanceUpdated));
		_accountOrdersSubscription = _hubProxy.On<string>("uO", HandleAccountOrder);

		LoggerName = "Bittrex Connection";
	}

	#region ConnectionEvents

	public void AddOnConnected(Action handler)
	{
		// Lock-free subscribe: read the field, build the combined delegate, and store it only if
		// the field still holds the value that was read. If another thread swapped in a new
		// delegate meanwhile, CompareExchange returns that delegate, the loop retries with it, and
		// neither handler is lost. The remaining Add and Remove methods repeat this pattern for
		// their own fields.
		Action current = _onConnected;
		Action original;
		do
		{
			original = current;
			Action updated = (Action)Delegate.Combine(original, handler);
			current = Interlocked.CompareExchange(ref _onConnected, updated, original);
		} while ((object)current != original);
	}

	public void RemoveOnConnected(Action handler)
	{
		Action current = _onConnected;
		Action original;
		do
		{
			original = current;
			// Delegate.Remove returns the list unchanged when the handler is absent, and returns
			// null once the last handler is removed, which the ?.Invoke raises tolerate.
			Action updated = (Action)Delegate.Remove(original, handler);
			current = Interlocked.CompareExchange(ref _onConnected, updated, original);
		} while ((object)current != original);
	}

	public void AddOnDisconnected(Action handler)
	{
		Action current = _onClosed;
		Action original;
		do
		{
			original = current;
			Action updated = (Action)Delegate.Combine(original, handler);
			current = Interlocked.CompareExchange(ref _onClosed, updated, original);
		} while ((object)current != original);
	}

	public void RemoveOnDisconnected(Action handler)
	{
		Action current = _onClosed;
		Action original;
		do
		{
			original = current;
			Action updated = (Action)Delegate.Remove(original, handler);
			current = Interlocked.CompareExchange(ref _onClosed, updated, original);
		} while ((object)current != original);
	}

	public void AddOnError(Action<Exception> handler)
	{
		Action<Exception> current = _onError;
		Action<Exception> original;
		do
		{
			original = current;
			Action<Exception> updated = (Action<Exception>)Delegate.Combine(original, handler);
			current = Interlocked.CompareExchange(ref _onError, updated, original);
		} while ((object)current != original);
	}

	public void RemoveOnError(Action<Exception> handler)
	{
		Action<Exception> current = _onError;
		Action<Exception> original;
		do
		{
			original = current;
			Action<Exception> updated = (Action<Exception>)Delegate.Remove(original, handler);
			current = Interlocked.CompareExchange(ref _onError, updated, original);
		} while ((object)current != original);
	}

	public void AddOnExchangeState(Action<ExchangeStateResponse> handler)
	{
		Action<ExchangeStateResponse> current = _onExchangeStateUpdated;
		Action<ExchangeStateResponse> original;
		do
		{
			original = current;
			Action<ExchangeStateResponse> updated = (Action<ExchangeStateResponse>)Delegate.Combine(original, handler);
			current = Interlocked.CompareExchange(ref _onExchangeStateUpdated, updated, original);
		} while ((object)current != original);
	}

	public void RemoveOnExchangeState(Action<ExchangeStateResponse> handler)
	{
		Action<ExchangeStateResponse> current = _onExchangeStateUpdated;
		Action<ExchangeStateResponse> original;
		do
		{
			original = current;
			Action<ExchangeStateResponse> updated = (Action<ExchangeStateResponse>)Delegate.Remove(original, handler);
			current = Interlocked.CompareExchange(ref _onExchangeStateUpdated, updated, original);
		} while ((object)current != original);
	}

	public void AddOnMarketSummaries(Action<AllMarketsSummariesResponse> handler)
	{
		Action<AllMarketsSummariesResponse> current = _onAllMarketsUpdated;
		Action<AllMarketsSummariesResponse> original;
		do
		{
			original = current;
			Action<AllMarketsSummariesResponse> updated = (Action<AllMarketsSummariesResponse>)Delegate.Combine(original, handler);
			current = Interlocked.CompareExchange(ref _onAllMarketsUpdated, updated, original);
		} while ((object)current != original);
	}

	public void RemoveOnMarketSummaries(Action<AllMarketsSummariesResponse> handler)
	{
		Action<AllMarketsSummariesResponse> current = _onAllMarketsUpdated;
		Action<AllMarketsSummariesResponse> original;
		do
		{
			original = current;
			Action<AllMarketsSummariesResponse> updated = (Action<AllMarketsSummariesResponse>)Delegate.Remove(original, handler);
			current = Interlocked.CompareExchange(ref _onAllMarketsUpdated, updated, original);
		} while ((object)current != original);
	}

	public void AddOnBalance(Action<BalanceModelResponse> handler)
	{
		Action<BalanceModelResponse> current = _onAccountBalanceUpdated;
		Action<BalanceModelResponse> original;
		do
		{
			original = current;
			Action<BalanceModelResponse> updated = (Action<BalanceModelResponse>)Delegate.Combine(original, handler);
			current = Interlocked.CompareExchange(ref _onAccountBalanceUpdated, updated, original);
		} while ((object)current != original);
	}

	public void RemoveOnBalance(Action<BalanceModelResponse> handler)
	{
		Action<BalanceModelResponse> current = _onAccountBalanceUpdated;
		Action<BalanceModelResponse> original;
		do
		{
			original = current;
			Action<BalanceModelResponse> updated = (Action<BalanceModelResponse>)Delegate.Remove(original, handler);
			current = Interlocked.CompareExchange(ref _onAccountBalanceUpdated, updated, original);
		} while ((object)current != original);
	}

	public void AddOnOrder(Action<OrderModelResponse> handler)
	{
		Action<OrderModelResponse> current = _onAccountOrderUpdated;
		Action<OrderModelResponse> original;
		do
		{
			original = current;
			Action<OrderModelResponse> updated = (Action<OrderModelResponse>)Delegate.Combine(original, handler);
			current = Interlocked.CompareExchange(ref _onAccountOrderUpdated, updated, original);
		} while ((object)current != original);
	}

	public void RemoveOnOrder(Action<OrderModelResponse> handler)
	{
		Action<OrderModelResponse> current = _onAccountOrderUpdated;
		Action<OrderModelResponse> original;
		do
		{
			original = current;
			Action<OrderModelResponse> updated = (Action<OrderModelResponse>)Delegate.Remove(original, handler);
			current = Interlocked.CompareExchange(ref _onAccountOrderUpdated, updated, original);
		} while ((object)current != original);
	}

	#endregion

	/// <summary>Initiate connection to signal r hub api endpoint.</summary>
	/// <remarks>
	/// The underlying auto detection of transport (websocket, long polling) seems to be
	/// broken. Have to explicitly try websockets first then fall back to long polling in code.
	/// </remarks>
	public async Task ConnectAsync()
	{
		// The connection must be open before the challenge can be requested, so these awaits run
		// strictly in sequence.
		await _connection.Start(CreateConnectionTransport());

		LoggerHelper.LogInfo(this, "Bittrex signalr connection established");

		// Challenge-response login: the server issues a challenge for the API key, and the client
		// sends back a signature computed from it and the secret key, so the secret itself is
		// never sent.
		var challenge = await RetrieveNextAuthenticationChallenge();
		var isAuthenticated = await AuthenticateAsync(challenge);

		LoggerHelper.LogInfo(this, "Connection to api. Authenticated got {0}", isAuthenticated);

		if (!isAuthenticated)
		{
			throw new System.Security.Authentication.AuthenticationException("Not authenticated with Bittrex API. Please check your api key and secret provided");
		}

		// Connected handlers run only after authentication succeeds; a failed start, challenge or
		// sign-in throws before this line and they are not raised.
		_onConnected?.Invoke();
	}

	public void StopInBackground()
	{
		// Fire-and-forget: the call returns before the connection has stopped, and any exception
		// from CloseConnection stays inside the discarded task.
		_ = Task.Run(CloseConnection);
	}

	private AutoTransport CreateConnectionTransport()
	{
		// One HTTP client is shared by both transports, and AutoTransport tries them in array
		// order, so WebSockets is attempted first and long polling is used only when it fails.
		var http = new SignalRHttpClient();
		IClientTransport[] transports = new IClientTransport[]
		{
			new WebSocketTransport(http),
			new LongPollingTransport(http),
		};
		return new AutoTransport(http, transports);
	}

	private async Task<string> RetrieveNextAuthenticationChallenge()
	{
		try
		{
			// Hub invocation failures surface as InvalidOperationException, which is rewrapped so
			// that callers of ConnectAsync see one authentication exception type for every sign-in
			// failure.
			var challenge = await _hubProxy.Invoke<string>("GetAuthenticationChallenge", _apiKey);
			return challenge;
		} catch (InvalidOperationException e)
		{
			throw new System.Security.Authentication.AuthenticationException("Unable to retrieve authentication challenge from Bittrex server.", e);
		}
	}

	private async Task<bool> AuthenticateAsync(string challenge)
	{
		try
		{
			// The server answers with a boolean; false does not throw here, and ConnectAsync turns
			// it into an AuthenticationException.
			var result = await _hubProxy.Invoke<bool>("Authenticate", _apiKey, CryptoExtensions.HmacSha512Hex(challenge, _secretKey));
			return result;
		} catch (InvalidOperationException e)
		{
			throw new System.Security.Authentication.AuthenticationException("Unable to send signed authentication challenge.", e);
		}
	}

	public void SubscribeSecurity(Security security, SubscriptionType subscriptionType)
	{
		// Level-two requests are dropped before they reach the counter, so they never change the
		// subscription state.
		if (subscriptionType == SubscriptionType.LevelTwo)
		{
			return;
		}

		// A None result means this call requires no new server subscription, so nothing is sent.
		SubscriptionType type = _subscriptions.Add(security, subscriptionType);
		if (type == SubscriptionType.None)
		{
			return;
		}

		// A type that includes the Ticks flag first queries exchange state, and that continuation
		// then subscribes to orders. Any other type subscribes to orders directly, so orders are
		// requested in both cases.
		if ((type & SubscriptionType.Ticks) == SubscriptionType.Ticks)
		{
			SubscribeToExchangeStates(security);
		} else
		{
			SubscribeToOrders(security);
		}
	}

	public void ResubscribeMarkets()
	{
		SubscribeToAllExchangeMarketsDelta();
	}

	private void SubscribeToAllExchangeMarketsDelta()
	{
		// The invocation is not awaited, and its reply is handled in the continuation on a
		// thread-pool thread, so this method returns at once.
		_ = _hubProxy.Invoke<string>("SubscribeToMarketSummaries").ContinueWith(MarketSummariesSubscribed);
	}

	private void SubscribeToAccountBalance()
	{
		_ = _hubProxy.Invoke<bool>("SubscribeToBalance").ContinueWith(AccountBalanceSubscribed);
	}

	private void SubscribeToExchangeStates(Security security)
	{
		// The security is captured so the continuation can chain the order subscription for the
		// same code.
		_ = _hubProxy.Invoke<string>("QueryExchangeState", security.Code).ContinueWith(rr => OnExchangeStateResponse(security, rr));
	}

	private void SubscribeToOrders(Security security)
	{
		_ = _hubProxy.Invoke<bool>("SubscribeToOrder", security.Code).ContinueWith(rr => OnSubscribeResponse(security, rr));
	}

	private void ConnectionOnStateChanged(StateChange stateChange)
	{
		LoggerHelper.LogInfo(this, "Bittrex Connection.WebSocketClient {2}. State changed from {0} to {1}", stateChange.OldState, stateChange.NewState, _connection.GetHashCode());
	}

	private void ConnectionOnReceived(string message)
	{
		LoggerHelper.LogDebug(this, "Bittrex Connection. Received: {0}", message);
	}

	private void ConnectionOnError(Exception ex)
	{
		LoggerHelper.LogError(this, "Bittrex Connection. Bittrex connection error occurred", ex, true);
		// Errors are logged first and then passed to subscribers; the connection is not stopped
		// here.
		_onError?.Invoke(ex);
	}

	private void ConnectionOnConnectionSlow()
	{
		LoggerHelper.LogWarn(this, "Bittrex Connection. Slow connection");
	}

	private void ConnectionOnClosed()
	{
		LoggerHelper.LogInfo(this, "Socket closed Bittrex Connection.WebSocketClient ");
		_onClosed?.Invoke();
	}

	private void HandleExchangeState(string result)
	{
		if (TryConvertFromSignalRResponse<ExchangeStateResponse>(result, out var rs))
		{
			_onExchangeStateUpdated?.Invoke(rs);
		}
	}

	private void HandleExchangeMarketsSummaries(string result)
	{
		if (TryConvertFromSignalRResponse<AllMarketsSummariesResponse>(result, out var rs))
		{
			_onAllMarketsUpdated?.Invoke(rs);
		}
	}

	/// <summary>
	/// Shared by the balance and order pushes, which differ only in the target type and the handler
	/// that receives the decoded object.
	/// </summary>
	private void HandleAccountBalance<TElement>(string result, Action<TElement> handler)
		where TElement: class
	{
		if (TryConvertFromSignalRResponse<TElement>(result, out var rs))
		{
			handler?.Invoke(rs);
		}
	}

	private bool TryConvertFromSignalRResponse<T>(string result, out T output)
		where T: class
	{
		try
		{
			var json = DecodeFromBase64String(result);
			LoggerHelper.LogDebug(this, "Bittrex Connection. Read {0}", json);

			// A JSON body of null deserializes to null, so this returns true with a null output
			// and handlers receive null.
			output = JsonConvert.DeserializeObject<T>(json);
			return true;
		} catch (Exception ex)
		{
			LoggerHelper.LogError(this, "Bittrex Connection. Error parsing Bittrex websocket response", ex, true);

			output = null;
			return false;
		}
	}

	private static string DecodeFromBase64String(string base64String)
	{
		// The base64 text decodes to raw deflate data with no zlib header, which DeflateStream
		// inflates.
		var bytes = Convert.FromBase64String(base64String);

		using var bos = new MemoryStream();
		using var memoryStream = new MemoryStream(bytes);
		using var deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress);
		deflateStream.CopyTo(bos);
		// CopyTo leaves the position at the end of bos; without this rewind ReadToEnd would return
		// an empty string and parsing would fail.
		bos.Position = 0;

		// StreamReader reads UTF-8 unless the bytes begin with a different byte order mark.
		using var streamReader = new StreamReader(bos);
		return streamReader.ReadToEnd();
	}

	private void OnAccountBalanceUpdated(BalanceModelResponse p)
	{
		_onAccountBalanceUpdated?.Invoke(p);
	}

	private void HandleAccountOrder(string p)
	{
		HandleAccountBalance<OrderModelResponse>(p, OnAccountOrderModelResponse);
	}

	private void OnAccountOrderModelResponse(OrderModelResponse p)
	{
		_onAccountOrderUpdated?.Invoke(p);
	}

	private void CloseConnection()
	{
		// TimeSpan.Zero stops at once instead of waiting for a graceful shutdown.
		_connection?.Stop(TimeSpan.Zero);

		// After these disposals, pushes from the server are no longer routed to the handle
		// methods.
		_exchangeMarketsSubscription?.Dispose();
		_exchangeStateSubscription?.Dispose();
		_accountBalanceSubscription?.Dispose();
		_accountOrdersSubscription?.Dispose();
	}

	private void MarketSummariesSubscribed(Task<string> task)
	{
		if (!task.IsFaulted)
		{
			// The initial reply to the market summaries subscription is decoded as a summaries
			// payload, so subscribers get a first snapshot before any deltas.
			HandleExchangeMarketsSummaries(task.Result);
		} else
		{
			LoggerHelper.LogError(this, "MarketSummaries subscription", task.Exception, true);
		}

		// The balance subscription follows whether or not the market summaries call faulted, so
		// one failure does not block the other.
		SubscribeToAccountBalance();
	}

	private void AccountBalanceSubscribed(Task<bool> task)
	{
		if (!task.IsFaulted)
		{
			LoggerHelper.LogDebug(this, "Account Balance subscription {0}", task.Result);
		} else
		{
			LoggerHelper.LogError(this, "Account Balance subscription", task.Exception, true);
		}
	}

	private void OnExchangeStateResponse(Security security, Task<string> task)
	{
		if (!task.IsFaulted)
		{
			// The exchange-state query reply uses the same compressed format as the pushes and is
			// raised through the exchange-state handlers.
			HandleExchangeState(task.Result);
		} else
		{
			LoggerHelper.LogError(this, "Exchange state subscription", task.Exception, true);
		}

		// The order subscription follows even when the state query faulted.
		SubscribeToOrders(security);
	}

	private void OnSubscribeResponse(Security security, Task<bool> task)
	{
		if (!task.IsFaulted)
		{
			// A false status is only logged at debug level and is not retried.
			LoggerHelper.LogDebug(this, "Order subscription. Code: {0}. Status: {1}", security.Code, task.Result);
		} else
		{
			LoggerHelper.LogError(this, "Order subscription", task.Exception, true);
		}
	}
}
