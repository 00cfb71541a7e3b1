using System;
using System.Linq;
using OBVENO.DataFeedsCore;

/// <summary>
/// Tracks connectors chosen by ShouldTrack and reports through EnabledChanged whether any tracked
/// one is connected.
/// </summary>
internal abstract class FeedSubscriberBase : IToggleable
{
    private readonly IConnectorManager _connectorManager;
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
        // Raises EnabledChanged only on an actual change, so repeated connect events do not notify
        // twice.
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
    /// Subscribes to manager events before attaching existing connectors; each call subscribes
    /// again, so calling Reset twice attaches handlers twice.
    /// </summary>
    public void Reset()
    {
        _connectorManager.AddConnectorConnected(OnConnectorAdded);
        _connectorManager.AddConnectorDisconnected(OnConnectorRemoved);
        AttachExisting(_connectorManager);
    }

    protected virtual void RefreshConnectionState()
    {
        // Active when at least one tracked connector is connected; with no connectors it becomes
        // inactive.
        SetActive(_connectorManager.GetConnectors().Any(IsTrackedAndConnected));
    }

    private void AttachExisting(IConnectorManager connectorManager)
    {
        foreach (var connector in connectorManager.GetConnectors())
            OnConnectorAdded(connector);

        RefreshConnectionState();
    }

    private void OnConnectorAdded(IDataFeedConnector connector)
    {
        if (!ShouldTrack(connector))
            return;

        // Attaching alone does not refresh the state; it changes only on the next Connected or
        // Disconnected event or an explicit refresh.
        connector.Connected += RefreshConnectionState;
        connector.Disconnected += RefreshConnectionState;
        // This lambda is never removed in OnConnectorRemoved, so errors from a removed connector
        // still reach OnConnectorError.
        connector.Error += exception => OnConnectorError(connector, exception);
        OnConnectorAttached(connector);
    }

    private void OnConnectorRemoved(IDataFeedConnector connector)
    {
        if (!ShouldTrack(connector))
            return;

        connector.Connected -= RefreshConnectionState;
        connector.Disconnected -= RefreshConnectionState;
        OnConnectorDetached(connector);
    }

    private bool IsTrackedAndConnected(IDataFeedConnector connector)
    {
        if (!ShouldTrack(connector))
            return false;

        return connector.IsConnected;
    }
}
