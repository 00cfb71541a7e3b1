/*
 * Contract over data feed connectors. It can check for and list them, look up a connector's
 * settings, and report connection state for an InstrumentFeed.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core;

/// <summary>
/// Lists connectors and their settings; settings may be null.
/// </summary>
internal interface IConnectorRegistry
{
	bool HasConnectors();

	IReadOnlyCollection<IDataFeedConnector> GetConnectors();

	IConnectorSettings? GetConnectorSettings(IDataFeedConnector p0);

	ConnectionState2 GetConnectorInfo(InstrumentFeed p0);

	/// <summary>
	/// Connect and disconnect are C# events, while add and remove go through explicit subscribe and
	/// unsubscribe methods.
	/// </summary>
	event System.Action<IDataFeedConnector> ConnectorConnected;

	event System.Action<IDataFeedConnector> ConnectorDisconnected;

	void SubscribeConnectorAdded(Action<IDataFeedConnector> handler);

	void SubscribeConnectorRemoved(Action<IDataFeedConnector> handler);

	void UnsubscribeConnectorAdded(Action<IDataFeedConnector> handler);

	void UnsubscribeConnectorRemoved(Action<IDataFeedConnector> handler);
}
