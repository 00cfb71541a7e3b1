/*
 * Works through connector settings: one entry is created, validated, saved, connected or removed
 * by its settings, and GetConnectorSettings maps a running connector back to its entry. StartAll
 * and StopAll act on every connector, and Reset sits beside them for the whole set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core;

/// <summary>
/// The platform's connectors, one per connector settings entry: what ConnectorManager does for
/// its callers (the view models, the instruments and history providers, the trading feed).
/// </summary>
internal interface IConnectorManager
{
	IEnumerable<IDataFeedConnector> GetConnectors();

	void Reset();

	IDataFeedConnector CreateConnector(IConnectorSettings settings);

	/// <summary>
	/// The problem found with the settings comes back as the return value, typed Exception.
	/// </summary>
	Exception ValidateConnectorSettings(IConnectorSettings settings);

	IConnectorSettings GetConnectorSettings(IDataFeedConnector connector);

	string GetActiveConnectorName();

	void SaveConnectorSettings(IConnectorSettings settings);

	Task ConnectAsync(IConnectorSettings settings);

	void RemoveConnectorSettings(IConnectorSettings settings);

	void StopAll();

	void StartAll();

	/// <summary>
	/// Notices use paired Add and Remove methods instead of C# events. To stop a handler being
	/// called, pass the same delegate to the matching Remove method.
	/// </summary>
	void AddConnectorFailed(Action<IDataFeedConnector, Exception> handler);

	void RemoveConnectorFailed(Action<IDataFeedConnector, Exception> handler);

	void AddConnectorConnected(Action<IDataFeedConnector> handler);

	void RemoveConnectorConnected(Action<IDataFeedConnector> handler);

	void AddConnectorDisconnected(Action<IDataFeedConnector> handler);

	void RemoveConnectorDisconnected(Action<IDataFeedConnector> handler);

	void AddConnectorStarted(Action<IDataFeedConnector> handler);

	void RemoveConnectorStarted(Action<IDataFeedConnector> handler);

	void AddConnectorStopped(Action<IDataFeedConnector> handler);

	void RemoveConnectorStopped(Action<IDataFeedConnector> handler);
}
