/*
 * Runs one socket client per subscribed channel and turns client events into channel-level
 * notifications for listeners. Subscribe creates a client, links it to its channel in both
 * directions and starts it. Unsubscribe only asks the client to stop; the link is dropped when
 * that client's disconnect event arrives. Each API type registers an endpoint whose listen-key
 * channel is replaced on every ConnectWithListenKey. Readiness is reported when every registered
 * endpoint's current channel has a connected client. A repeating timer, started separately, drives
 * keep-alive work at a configurable interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRARIVIA.Binance;
using BRARIVIA.Binance.Common;
using BRARIVIA.Binance.Rest.Commands;
using BRARIVIA.Binance.SystemMessages;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

internal sealed partial class WebSocketManager : BaseLoggerSource
{
    private readonly CommandDispatcher _commandDispatcher;
    private Timer _keepAliveTimer;
    private Action<SocketChannel, bool> _ready;
    private Action<SocketChannel, bool> _stateChanged;
    private Action<SocketChannel, BaseResponse> _response;
    /// <summary>
    /// Together with the next map, this lets events coming from a client be traced back to their
    /// channel and lets a channel find its client.
    /// </summary>
    private readonly SyncDictionary<SocketChannel, ApiSocketClient> _clientsByChannel = new SyncDictionary<SocketChannel, ApiSocketClient>();
    private readonly SyncDictionary<ApiSocketClient, SocketChannel> _channelsByClient = new SyncDictionary<ApiSocketClient, SocketChannel>();
    /// <summary>
    /// Holds the last connected or disconnected state seen for each client. Readiness and
    /// all-disconnected checks read it under its SyncRoot.
    /// </summary>
    private readonly SyncDictionary<ApiSocketClient, bool> _connectionStates = new SyncDictionary<ApiSocketClient, bool>();
    private readonly SyncDictionary<ApiTypes, ApiEndpoint> _endpoints = new SyncDictionary<ApiTypes, ApiEndpoint>();
    /// <summary>
    /// Holds clients that were asked to stop. Being in this set tells the disconnect handler to
    /// unregister the client instead of keeping it for a reconnect.
    /// </summary>
    private readonly SyncHashSet<ApiSocketClient> _stoppingClients = new SyncHashSet<ApiSocketClient>();
    /// <summary>
    /// Read only when the timer starts, so changing it affects timers started afterwards.
    /// </summary>
    private TimeSpan _keepAliveInterval = TimeSpan.FromMinutes(20d);

    public WebSocketManager(CommandDispatcher commandDispatcher)
    {
        if (commandDispatcher == null)
            throw new ArgumentNullException(ResourceStrings.GetString(-1823746370));

        _commandDispatcher = commandDispatcher;
        LoggerName = ResourceStrings.GetString(-1823746391);
    }

    public TimeSpan GetKeepAliveInterval()
    {
        return _keepAliveInterval;
    }

    public void SetKeepAliveInterval(TimeSpan interval)
    {
        _keepAliveInterval = interval;
    }

    public IEnumerable<SocketChannel> GetChannels()
    {
        return _channelsByClient.Cache;
    }

    public void AddReadyListener(Action<SocketChannel, bool> listener)
    {
        AddHandler(ref _ready, listener);
    }

    public void RemoveReadyListener(Action<SocketChannel, bool> listener)
    {
        RemoveHandler(ref _ready, listener);
    }

    public void AddStateListener(Action<SocketChannel, bool> listener)
    {
        AddHandler(ref _stateChanged, listener);
    }

    public void RemoveStateListener(Action<SocketChannel, bool> listener)
    {
        RemoveHandler(ref _stateChanged, listener);
    }

    public void AddResponseListener(Action<SocketChannel, BaseResponse> listener)
    {
        AddHandler(ref _response, listener);
    }

    public void RemoveResponseListener(Action<SocketChannel, BaseResponse> listener)
    {
        RemoveHandler(ref _response, listener);
    }

    public void StartKeepAlive()
    {
        StartKeepAliveTimer();
    }

    public void UnsubscribeAll()
    {
        LoggerHelper.LogInfo(this, ResourceStrings.GetString(-1823746407));

        foreach (var channel in GetChannels())
            Unsubscribe(channel);

        StopKeepAliveTimer();
    }

    public void Subscribe(SocketChannel channel)
    {
        if (channel == null)
            throw new ArgumentNullException(ResourceStrings.GetString(-1823746307));

        var client = new ApiSocketClient(channel) { ParentLoggerSource = this };
        // Registration comes before Start so that events raised during startup can already find
        // the channel.
        Register(channel, client);
        client.Start();
    }

    public void Unsubscribe(SocketChannel channel)
    {
        if (channel == null)
            throw new ArgumentNullException(ResourceStrings.GetString(-1823746328));

        var client = _clientsByChannel.TryGetValue(channel);
        if (client == null)
            return;

        // A second Unsubscribe for a client that is already stopping does nothing, so Stop is
        // called once.
        if (!_stoppingClients.Add(client))
            return;

        client.Stop();
    }

    public void RegisterApiType(ApiTypes apiType, BinanceApiSettings settings)
    {
        if (settings == null)
            throw new ArgumentNullException(ResourceStrings.GetString(-1823746333));

        _endpoints.Add(apiType, new ApiEndpoint(settings));
    }

    public void ConnectWithListenKey(ApiTypes apiType, string listenKey)
    {
        if (listenKey == null)
            throw new ArgumentNullException(ResourceStrings.GetString(-1823746338));

        LoggerHelper.LogInfo(this, ResourceStrings.GetString(-1823746359), apiType);

        var endpoint = _endpoints.TryGetValue(apiType);
        if (endpoint == null)
            throw new InvalidOperationException($"{ResourceStrings.GetString(-1823746523)}{apiType}{ResourceStrings.GetString(-1823746539)}");

        // The key is stored first so that TakeListenKey and PingHandler see the new key even while
        // the old channel is still closing.
        endpoint.SetListenKey(listenKey);

        var previousChannel = endpoint.GetChannel();
        // The old channel's client is stopped here but unregistered only when its disconnect
        // arrives.
        if (previousChannel != null)
            Unsubscribe(previousChannel);

        var channel = new StreamMessage();
        channel.SetApiType(apiType);
        channel.SetEventName(listenKey);
        // The endpoint points at the new, not yet connected channel before Subscribe, so readiness
        // reads false for this API type until the new client connects.
        endpoint.SetChannel(channel);

        endpoint.GetChannel().SetChannelEndPoint(endpoint.GetSettings());
        Subscribe(endpoint.GetChannel());
    }

    public string TakeListenKey(ApiTypes apiType)
    {
        // Removes the endpoint entirely. It no longer counts toward readiness, and
        // ConnectWithListenKey throws for this API type until it is registered again. Returns null
        // when nothing was registered.
        var endpoint = _endpoints.TryGetAndRemove(apiType);
        return endpoint?.GetListenKey();
    }

    public void DisposeChannels()
    {
        // Disposes each registered client without stopping or unregistering it through the normal
        // path.
        foreach (var channel in GetChannels())
            FindClient(channel).Dispose();
    }

    private void OnClientConnected(ApiSocketClient client)
    {
        bool allReady;

        lock (_connectionStates.SyncRoot)
        {
            _connectionStates[client] = true;
            // An empty endpoint set counts as ready. With two registered API types and only one
            // client connected, allReady is false.
            allReady = _endpoints.Cache.All(IsEndpointConnected);
        }

        _ready?.Invoke(FindChannel(client), allReady);
    }

    private void OnClientDisconnected(ApiSocketClient client)
    {
        // The channel is looked up before Unregister removes the mapping; otherwise FindChannel
        // would throw.
        var channel = FindChannel(client);

        // Only a requested stop removes the client. An unexpected drop keeps it registered so the
        // same channel can reconnect.
        if (_stoppingClients.Remove(client))
            Unregister(channel, client);

        bool allDisconnected;

        lock (_connectionStates.SyncRoot)
        {
            _connectionStates[client] = false;
            // True only when every entry in the state map is false, so one connected client makes
            // it false.
            allDisconnected = _connectionStates.Cache.All(connected => !connected);
        }

        _stateChanged?.Invoke(channel, allDisconnected);
    }

    private void OnClientMessage(ApiSocketClient client, BaseResponse response)
    {
        _response?.Invoke(FindChannel(client), response);
    }

    private void StartKeepAliveTimer()
    {
        var state = new TimerState();
        state.owner = this;

        var interval = GetKeepAliveInterval();
        LoggerHelper.LogInfo(this, ResourceStrings.GetString(-1823746553), interval);

        state.lockObject = new object();
        state.stopped = false;

        // Due time and period are both the interval. With the 20-minute default, the first tick
        // comes after 20 minutes and then every 20 minutes.
        _keepAliveTimer = new Timer(state.OnTimerTick, null, interval, interval);
    }

    private void StopKeepAliveTimer()
    {
        LoggerHelper.LogInfo(this, ResourceStrings.GetString(-1823746488));

        _keepAliveTimer?.Dispose();
        _keepAliveTimer = null;
    }

    private SocketChannel FindChannel(ApiSocketClient client)
    {
        var channel = _channelsByClient.TryGetValue(client);
        if (channel == null)
            throw new InvalidOperationException($"{ResourceStrings.GetString(-1823746134)}{client}{ResourceStrings.GetString(-1823746539)}");

        return channel;
    }

    private ApiSocketClient FindClient(SocketChannel channel)
    {
        var client = _clientsByChannel.TryGetValue(channel);
        if (client == null)
            throw new InvalidOperationException($"{ResourceStrings.GetString(-1823746147)}{channel}{ResourceStrings.GetString(-1823746539)}");

        return client;
    }

    private void Register(SocketChannel channel, ApiSocketClient client)
    {
        _clientsByChannel.Add(channel, client);
        _channelsByClient.Add(client, channel);

        client.AddConnectedListener(OnClientConnected);
        client.AddDisconnectedListener(OnClientDisconnected);
        client.AddMessageListener(OnClientMessage);
    }

    private void Unregister(SocketChannel channel, ApiSocketClient client)
    {
        _channelsByClient.Remove(client);
        _clientsByChannel.Remove(channel);

        client.RemoveConnectedListener(OnClientConnected);
        client.RemoveDisconnectedListener(OnClientDisconnected);
        client.RemoveMessageListener(OnClientMessage);
    }

    private bool IsEndpointConnected(ApiEndpoint endpoint)
    {
        if (endpoint.GetChannel() == null)
            return false;

        if (!_clientsByChannel.TryGetValue(endpoint.GetChannel(), out var client))
            return false;

        // Uses the recorded connection state of the client that serves the endpoint's current
        // channel.
        return _connectionStates.TryGetValue(client);
    }

    private static void AddHandler<T>(ref T field, T handler)
        where T : Delegate
    {
        T current = field;
        T previous;

        // Lock-free update: if another thread changed the field between the read and the exchange,
        // the loop rebuilds from the newer value. This keeps two listeners added at once from
        // losing one another.
        do
        {
            previous = current;
            var combined = (T)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref field, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    private static void RemoveHandler<T>(ref T field, T handler)
        where T : Delegate
    {
        T current = field;
        T previous;

        do
        {
            previous = current;
            // Removing a handler that is not present leaves the delegate unchanged, so the loop
            // ends after one pass.
            var reduced = (T)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref field, reduced, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    private sealed class PingHandler
    {
        public ApiEndpoint endpoint;

        /// <summary>
        /// Reads the endpoint's key when the command is prepared, so a key set later by
        /// ConnectWithListenKey is picked up.
        /// </summary>
        internal void ApplyListenKey(PingCommand command)
        {
            command.ListenKey = endpoint.GetListenKey();
        }
    }

    /// <summary>
    /// Holds one API type's settings, its current listen key and the stream channel built for that
    /// key.
    /// </summary>
    private sealed class ApiEndpoint
    {
        private readonly BinanceApiSettings _settings;
        private string _listenKey;
        private StreamMessage _channel;

        public ApiEndpoint(BinanceApiSettings settings)
        {
            _settings = settings;
        }

        public BinanceApiSettings GetSettings()
        {
            return _settings;
        }

        public string GetListenKey()
        {
            return _listenKey;
        }

        public void SetListenKey(string listenKey)
        {
            _listenKey = listenKey;
        }

        public StreamMessage GetChannel()
        {
            return _channel;
        }

        public void SetChannel(StreamMessage channel)
        {
            _channel = channel;
        }
    }

    private sealed partial class TimerState
    {
        public object lockObject;
        public bool stopped;
        /// <summary>
        /// Gives the timer callback a route back to the manager that created the timer.
        /// </summary>
        public WebSocketManager owner;
    }
}
