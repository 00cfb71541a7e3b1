using System.ComponentModel;
using System.Reflection;
using Utils.Common;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

namespace BRARIVIA.Core;

/// <summary>
/// Base of every connector's settings. The kind, description and help link come from the class's
/// DisplayName, Description and HelpLink attributes.
/// </summary>
public abstract class BaseConnectorSettings : BaseLoggerSource, IConnectorSettings
{
	protected BaseConnectorSettings()
	{
		LoggerName = GetType().Name;
	}

	public Guid Id { get; set; } = Guid.NewGuid();

	public virtual string Name { get; set; }

	private string _type;

	/// <summary>
	/// The class's display name unless set (a simulator's settings take their server's name).
	/// </summary>
	public string Type
	{
		get => _type ?? GetType().GetDisplayName();
		set => _type = value;
	}

	public string Description => GetType().GetCustomAttribute<DescriptionAttribute>()?.Description;

	public string HelpLink => BRARIVIA.Attributes.Extensions.GetHelpLink(GetType());

	public Uri Logo => BRARIVIA.Attributes.Extensions.GetLogoUri(GetType());

	public virtual bool IsDemo => false;

	public bool IsAutoConnectEnabled { get; set; }

	public bool IsMarketDataEnabled { get; set; }

	public abstract ConnectorFeatures Features { get; }

	public virtual ConnectorSettingsTypes SettingsTypes => ConnectorSettingsTypes.SettingsOnly;

	public virtual bool CheckSupported(out string errorMessage)
	{
		errorMessage = null;
		return true;
	}

	/// <summary>
	/// The settings' values as (title, value) pairs, for display.
	/// </summary>
	public virtual IEnumerable<Tuple<string, object>> GetValues() => [];

	public IDataFeedConnector CreateConnector(string dataPath)
	{
		var connector = OnCreateConnector(dataPath);
		// The folder the platform gives the connection for its files (maps, logs, caches).
		connector.DataPath = dataPath;
		ApplySettings(connector);
		_connector = connector;
		return connector;
	}

	private IDataFeedConnector _connector;

	/// <summary>Whether the connector these settings made last is connected.</summary>
	protected bool Connected => _connector?.IsConnected == true;

	public void ApplySettings(IDataFeedConnector connector)
	{
		if (connector == null)
			throw new ArgumentNullException(nameof(connector));

		connector.MarketDataStreamEnabled = IsMarketDataEnabled;
		OnApplySettings(connector);
	}

	protected abstract IDataFeedConnector OnCreateConnector(string dataPath);

	protected abstract void OnApplySettings(IDataFeedConnector connector);

	public override string ToString() => Name ?? Type;
}

/// <summary>
/// Settings of the connector <typeparamref name="TConnector"/>: they create it with its parameterless
/// constructor and apply themselves to it.
/// </summary>
public abstract class BaseConnectorSettings<TConnector> : BaseConnectorSettings
	where TConnector : IDataFeedConnector, new()
{
	protected override IDataFeedConnector OnCreateConnector(string dataPath) => new TConnector();

	protected sealed override void OnApplySettings(IDataFeedConnector connector) => OnApplySettings((TConnector)connector);

	protected abstract void OnApplySettings(TConnector connector);
}
