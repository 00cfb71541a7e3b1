/*
 * Settings for a simulator connector built on SbeConnector that keep only the id of a
 * ServerDescription. The constructor records that id and uses the description's name as the
 * connector type. When settings are applied, the id is looked up again among the descriptions from
 * the resolved IServerDescriptionProvider. The description's endpoint address, port and name are
 * then copied onto the connector, together with the login and password of the resolved
 * IServerConnector. Last, the connector's market flags are derived from the description's
 * supported market data types.
 */
using System;
using System.ComponentModel;
using System.Linq;

using BRARIVIA.Attributes;
using BRARIVIA.Core;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Sbe;

using Utils.Common.Network;

namespace BRARIVIA.Platform.Settings.Connectors;

[DisplayName("OBVENO Sim")]
[Category("Simulator")]
[HelpLink("https://support.example/knowledge-bases/2/articles/423-podklyuchenie-k-obveno-sim")]
public sealed partial class ObvenoSimConnectorSettings : BaseConnectorSettings<SbeConnector>
{
	private long serverDescriptionId;

	public override ConnectorFeatures Features => ConnectorFeatures.CheckConnect | ConnectorFeatures.Restore | ConnectorFeatures.CancelCommand | ConnectorFeatures.TradeState;

	public override ConnectorSettingsTypes SettingsTypes => ConnectorSettingsTypes.None;

	public long ServerDescriptionId
	{
		get => serverDescriptionId;
		set => serverDescriptionId = value;
	}

	/// <summary>
	/// Runs the parameterless constructor first, then throws on a null description before its Id
	/// and Name are read.
	/// </summary>
	public ObvenoSimConnectorSettings(ServerDescription serverDescription)
		: this()
	{
		_ = serverDescription ?? throw new ArgumentNullException(nameof(serverDescription));
		ServerDescriptionId = serverDescription.Id;
		base.Type = serverDescription.Name;
	}

	protected override void OnApplySettings(SbeConnector connector)
	{
		var serverConnector = this.Resolve<BRARIVIA.Core.Server.IServerConnector>();
		var serverDescription = (from s in this.Resolve<IServerDescriptionProvider>().ServerDescriptions
			where s.Id == ServerDescriptionId
			select s).FirstOrDefault();
		// If the stored id matches no listed description, applying throws instead of leaving the
		// connector without an address.
		if (serverDescription == null)
		{
			throw new InvalidOperationException("Server description is empty.");
		}

		var endPoint = serverDescription.EndPoint.ToEndPoint();
		connector.LoggerName = serverDescription.Name;
		connector.Address = endPoint.GetAddress();
		connector.Port = endPoint.GetPort();
		// The credentials come from the shared server connector, not from the description.
		connector.Login = serverConnector.Login;
		connector.Password = serverConnector.Password;
		SetSupportedFeatures(connector, serverDescription);
	}

	/// <summary>
	/// Folds each instrument kind into one of the connector's four markets: US futures, US (and EU)
	/// stocks, the Russian market, crypto. Kinds not listed set nothing.
	/// </summary>
	private static void SetSupportedFeatures(SbeConnector connector, ServerDescription serverDescription)
	{
		bool futures = false;
		bool stocks = false;
		bool russian = false;
		bool crypto = false;
		foreach (SupportedMarketDataType item in serverDescription.SupportedMarketDataTypes)
		{
			switch (item.InstrumentType)
			{
			case InstrumentTypes.UsFutures:
				futures = true;
				break;
			case InstrumentTypes.UsStocks:
			case InstrumentTypes.EuStocks:
				stocks = true;
				break;
			case InstrumentTypes.RusFutures:
			case InstrumentTypes.RusStocks:
			case InstrumentTypes.RusCurrency:
			case InstrumentTypes.RusPerpetualFutures:
				russian = true;
				break;
			case InstrumentTypes.Crypto:
			case InstrumentTypes.CryptoFutures:
				crypto = true;
				break;
			}
		}

		// Each flag is an OR over all items, and repeats change nothing. For example, items of
		// UsStocks, EuStocks and Crypto give the values false, true, false, true.
		connector.SetSupportedFeatures(futures, stocks, russian, crypto);
	}
}
