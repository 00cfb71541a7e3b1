/*
 * Exposes a data feed connector's positions as an observable collection. Enumeration reads the
 * connector's Positions, and change events are forwarded from the connector and a session. Each
 * position in a connector PositionsChanged or NewPositions batch raises Changed or Added once.
 * Each position in a session positions notification raises Removed, and every session portfolio
 * notification raises Cleared. The constructor subscribes to all four sources and Dispose detaches
 * them, so the relay keeps forwarding until it is disposed.
 */
#nullable enable

using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

internal sealed class PositionEventRelay :
    IMutableEnumerable<Position>
{
    private readonly IDataFeedConnector _connector;
    private readonly IDataFeedSession _synchronized;

    /// <summary>
    /// Set by the first Dispose; a second call throws ObjectDisposedException instead of
    /// unsubscribing again.
    /// </summary>
    private bool _disposedValue;

    public PositionEventRelay(IDataFeedConnector connector, IDataFeedSession synchronized)
    {
        if (connector is null)
        {
            throw new ArgumentNullException(nameof(connector));
        }

        if (synchronized is null)
        {
            throw new ArgumentNullException(nameof(synchronized));
        }

        _connector = connector;
        _synchronized = synchronized;
        _connector.PositionsChanged += PositionEventRelay_PositionsChanged;
        _connector.NewPositions += PositionEventRelay_NewPositions;
        // The session's positions callback is treated as removal, not as an update.
        _synchronized.SubscribePositions(PositionEventRelay_Removed);
        _synchronized.SubscribePortfolios(PositionEventRelay_Cleared);
    }

    /// <summary>
    /// The portfolio argument is ignored: any portfolio notification raises Cleared.
    /// </summary>
    private void PositionEventRelay_Cleared(Portfolio _)
    {
        Cleared?.Invoke();
    }

    private void PositionEventRelay_Removed(IEnumerable<Position> collection)
    {
        // An empty batch raises no events, and a batch of three positions raises three separate
        // events.
        foreach (var position in collection)
        {
            Removed?.Invoke(position);
        }
    }

    private void PositionEventRelay_NewPositions(IEnumerable<Position> collection)
    {
        foreach (var position in collection)
        {
            Added?.Invoke(position);
        }
    }

    private void PositionEventRelay_PositionsChanged(IEnumerable<Position> collection)
    {
        foreach (var position in collection)
        {
            Changed?.Invoke(position);
        }
    }

    public IEnumerator<Position> GetEnumerator()
    {
        // Enumeration goes straight to the connector, so it reflects the connector's Positions at
        // the time of the call.
        return _connector.Positions.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public event Action<Position>? Added;

    public event Action<Position>? Changed;

    public event Action<Position>? Removed;

    public event Action? Cleared;

    public void Dispose()
    {
        if (_disposedValue)
        {
            throw new ObjectDisposedException(nameof(PositionEventRelay));
        }

        _disposedValue = true;
        _synchronized.UnsubscribePositions(PositionEventRelay_Removed);
        _connector.PositionsChanged -= PositionEventRelay_PositionsChanged;
        _connector.NewPositions -= PositionEventRelay_NewPositions;
        _synchronized.UnsubscribePortfolios(PositionEventRelay_Cleared);
    }
}
