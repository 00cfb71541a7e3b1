/*
 * Keeps, for each data feed connector, a timed list of error texts and renders it as a display
 * string. Only connectors whose type name contains a fixed substring are tracked, and only errors
 * whose message contains a fixed marker are recorded. GetDisplayName empties a list once its
 * newest entry is over 60 seconds old.
 */
#nullable disable
using OBVENO.DataFeedsCore;
using System;
using System.Linq;
using Utils.Common;
using Utils.Common.Collections.Synchronized;

internal sealed class ConnectionErrorTracker : FeedSubscriberBase, IConnectorNameProvider, IToggleable
{
    private readonly SyncDictionary<IDataFeedConnector, SyncList<Tuple<DateTime, string>>> _errors = new SyncDictionary<IDataFeedConnector, SyncList<Tuple<DateTime, string>>>();

    public ConnectionErrorTracker(IConnectorManager connectorManager) : base(connectorManager)
    {
    }

    public string GetDisplayName(IDataFeedConnector key)
    {
        if (key == null) throw new ArgumentNullException(nameof(key));
        var value = _errors.TryGetValue(key);
        if (value == null) return string.Empty;
        var lastOrDefault = value.LastOrDefault();
        if (lastOrDefault != null)
        {
            // Only the newest entry's age is checked. If it was logged at 12:00:00 and read at
            // 12:01:05, the whole list is cleared and an empty string is returned. If it is 30
            // seconds old, older entries stay.
            if (lastOrDefault.Item1 < DateTime.Now.AddSeconds(-60))
            {
                value.Clear();
            }
        }

        return value.Select(x => $"{x.Item1}: {x.Item2}").Join(Environment.NewLine);
    }

    protected override bool ShouldTrack(IDataFeedConnector connector)
    {
        var connectorType = connector;
        return connectorType.GetTypeName().Contains("ninjatrader");
    }

    protected override void OnConnectorAttached(IDataFeedConnector connector)
    {
        _errors.GetOrAdd(connector, c => new SyncList<Tuple<DateTime, string>>());
    }

    protected override void OnConnectorDetached(IDataFeedConnector connector)
    {
        _errors.Remove(connector);
    }

    protected override void OnConnectorError(IDataFeedConnector connector, Exception error)
    {
        if (error.Message.Contains("MBO out-of-order") == false) return;
        _errors.GetOrAdd(connector, c => new SyncList<Tuple<DateTime, string>>()).Add(new Tuple<DateTime, string>(DateTime.Now, error.ToString()));
    }
}
