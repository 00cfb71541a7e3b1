using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

namespace BRARIVIA.Core;

/// <summary>
/// The settings of one connection: they describe the connector, create it and apply themselves to it.
/// </summary>
public interface IConnectorSettings : ILoggerSource
{
	Guid Id { get; set; }

	string Name { get; set; }

	/// <summary>
	/// The kind of connector, the same for every connection of these settings' class.
	/// </summary>
	string Type { get; }

	string Description { get; }

	string HelpLink { get; }

	Uri Logo { get; }

	bool IsDemo { get; }

	bool IsAutoConnectEnabled { get; set; }

	bool IsMarketDataEnabled { get; set; }

	ConnectorFeatures Features { get; }

	ConnectorSettingsTypes SettingsTypes { get; }

	bool CheckSupported(out string errorMessage);

	IDataFeedConnector CreateConnector(string dataPath);

	void ApplySettings(IDataFeedConnector connector);
}
