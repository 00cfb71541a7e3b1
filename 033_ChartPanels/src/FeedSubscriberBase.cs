/*
 * Tracks whether any data-feed connector that a subclass chooses to follow is connected, and
 * exposes the result as an enabled flag that raises change notifications. Reset hooks the
 * manager's connect and disconnect events, then walks the connectors already present. Each tracked
 * connector gets Connected, Disconnected and Error handlers, and the subclass is told through
 * OnConnectorAttached. Any Connected or Disconnected event on a tracked connector recomputes the
 * flag across all of the manager's connectors. ShouldTrack is asked on attach, on detach and on
 * every recompute, so it has to give the same answer for a given connector each time.
 */
using System;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections.Synchronized;

internal abstract class FeedSubscriberBase : IToggleable
{
    private readonly IConnectorManager _connectorManager;
    /// <summary>
    /// Keeps one error delegate per connector, because unsubscribing needs the same instance; a new
    /// lambda would not match the one that was added.
    /// </summary>
    private readonly SyncDictionary<IDataFeedConnector, Action<Exception>> _errorHandlers = new();
    private bool _isActive;

    private event Action<bool>? EnabledChanged;

    protected abstract void OnConnectorError(IDataFeedConnector connector, Exception exception);

    protected abstract void OnConnectorAttached(IDataFeedConnector connector);

    protected abstract void OnConnectorDetached(IDataFeedConnector connector);

    protected abstract bool ShouldTrack(IDataFeedConnector connector);

    protected FeedSubscriberBase(IConnectorManager connectorManager)
    {
        if (connectorManager == null)
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805365309));

        _connectorManager = connectorManager;
    }

    public bool IsEnabled()
    {
        return _isActive;
    }

    protected void SetActive(bool isActive)
    {
        // Repeated values raise nothing, so EnabledChanged fires only on real transitions.
        if (_isActive == isActive)
            return;

        _isActive = isActive;
        EnabledChanged?.Invoke(isActive);
    }

    public void AddEnabledChanged(Action<bool> handler)
    {
        EnabledChanged += handler;
    }

    public void RemoveEnabledChanged(Action<bool> handler)
    {
        EnabledChanged -= handler;
    }

    /// <summary>
    /// Subscribes to manager events before attaching existing connectors; each call replaces the
    /// earlier subscription, so calling Reset twice does not attach handlers twice.
    /// </summary>
    public void Reset()
    {
        _connectorManager.RemoveConnectorConnected(OnConnectorAdded);
        _connectorManager.RemoveConnectorDisconnected(OnConnectorRemoved);
        _connectorManager.AddConnectorConnected(OnConnectorAdded);
        _connectorManager.AddConnectorDisconnected(OnConnectorRemoved);
        AttachExisting(_connectorManager);
    }

    protected virtual void RefreshConnectionState()
    {
        // Active when at least one tracked connector reports IsConnected; with no connectors, or
        // none tracked, the flag is false.
        SetActive(_connectorManager.GetConnectors().Any(IsTrackedAndConnected));
    }

    private void AttachExisting(IConnectorManager connectorManager)
    {
        foreach (var connector in connectorManager.GetConnectors())
            OnConnectorAdded(connector);

        // This is the only refresh Reset performs, and it makes the flag match connectors that
        // were already connected before any event arrives.
        RefreshConnectionState();
    }

    private void OnConnectorAdded(IDataFeedConnector connector)
    {
        if (!ShouldTrack(connector))
            return;

        // Attaching alone does not refresh the state; it changes only on the next Connected or
        // Disconnected event or an explicit refresh. A connector reported again keeps one set of
        // handlers; the error handler is kept per connector so OnConnectorRemoved can remove it.
        connector.Connected -= RefreshConnectionState;
        connector.Connected += RefreshConnectionState;
        connector.Disconnected -= RefreshConnectionState;
        connector.Disconnected += RefreshConnectionState;
        var errorHandler = _errorHandlers.GetOrAdd(connector, c => exception => OnConnectorError(c, exception));
        connector.Error -= errorHandler;
        connector.Error += errorHandler;
        OnConnectorAttached(connector);
    }

    private void OnConnectorRemoved(IDataFeedConnector connector)
    {
        if (!ShouldTrack(connector))
            return;

        connector.Connected -= RefreshConnectionState;
        connector.Disconnected -= RefreshConnectionState;
        // Takes the stored delegate out of the map, so a later re-add builds a fresh one.
        connector.Error -= _errorHandlers.TryGetAndRemove(connector);
        OnConnectorDetached(connector);
    }

    private bool IsTrackedAndConnected(IDataFeedConnector connector)
    {
        if (!ShouldTrack(connector))
            return false;

        return connector.IsConnected;
    }
}
