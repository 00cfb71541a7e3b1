/*
 * Tracks only data feed connectors whose type name contains the ChartsDataFeedConnector class
 * name, ignoring case. It takes no action when a connector reports an error or is attached or
 * detached.
 */
using System;
using OBVENO.ChartLib3.ObjObvenoBars;
using OBVENO.DataFeedsCore;
using Utils.Common;

internal sealed class DataFeedConnectorFilter : FeedSubscriberBase, MarketDepthGate, IToggleable
{
    public DataFeedConnectorFilter(IConnectorManager connectorManager) : base(connectorManager)
    {
    }

    protected override void OnConnectorError(IDataFeedConnector dataFeedConnector, Exception exception)
    {
    }

    protected override void OnConnectorAttached(IDataFeedConnector dataFeedConnector)
    {
    }

    protected override void OnConnectorDetached(IDataFeedConnector dataFeedConnector)
    {
    }

    protected override bool ShouldTrack(IDataFeedConnector dataFeedConnector)
    {
        // IndexOf above -1 means a match anywhere in the type name, so longer names that contain
        // this one also pass.
        return dataFeedConnector.GetTypeName().IndexOf(nameof(ChartsDataFeedConnector), StringComparison.InvariantCultureIgnoreCase) > -1;
    }
}
