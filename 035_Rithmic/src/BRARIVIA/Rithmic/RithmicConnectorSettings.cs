/*
 * Holds the user-editable Rithmic login, server and market-data options, plus hidden
 * session-timing flags, and copies them onto a RithmicConnector when settings are applied. Visible
 * properties carry display metadata for a settings grid, while Browsable(false) ones keep the
 * defaults set by field initializers or the constructor. OnApplySettings gives one login, password
 * and server to both the market-data and order sides, trimming the credentials. Subclasses
 * override Server to hide it and can replace the connector's servers after calling the base
 * method.
 */
namespace BRARIVIA.Rithmic;

using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using Utils.Common;

using BRARIVIA.Attributes;
using BRARIVIA.Core;

[DisplayName("Rithmic")]
[Logo("RithmicLogo.png")]
[Category("US and EU markets")]
[HelpLink("https://help.example/knowledge-bases/2/articles/355-podklyuchenie-rithmic")]
public class RithmicConnectorSettings : BaseConnectorSettings<RithmicConnector>, ILoginPasswordConnectorSettings
{
	private string login;
	private bool allowMarketData = true;
	private bool allowTrading = true;
	private bool disconnectOnEmptyMarketData;
	private bool checkLoginOnConnect = true;
	private string serverTimeZone;
	private TimeSpan serverOpenSessionTime;
	private TimeSpan serverAfterOpenSesionOffset;
	private TimeSpan serverBeforeOpenSesionOffset;
	private SecureString password;
	private RithmicServerType server;
	private bool aggregatedQuotes = true;
	private bool usePluginConnection;

	/// <summary>
	/// Server is assigned through the virtual property, so a subclass override receives this
	/// default. ServerTimeZone uses the tz-database Etc form, where the sign is inverted: Etc/GMT+5
	/// means UTC−5.
	/// </summary>
	public RithmicConnectorSettings()
	{
		Server = RithmicServerType.RithmicPaperChicago;
		ServerTimeZone = "Etc/GMT+5";
		ServerOpenSessionTime = new TimeSpan(17, 0, 0);
		ServerBeforeOpenSesionOffset = TimeSpan.FromMinutes(4);
		ServerAfterOpenSesionOffset = TimeSpan.FromSeconds(2);
	}

	public override ConnectorFeatures Features => ConnectorFeatures.DoM | ConnectorFeatures.MarketData |
												  ConnectorFeatures.Trade | ConnectorFeatures.History;

	public override bool IsDemo => Server.IsDemoAccount();

	/// <summary>
	/// Hidden from the settings grid, but still copied to the connector in OnApplySettings.
	/// </summary>
	[Browsable(false)]
	public bool AllowMarketData { get => allowMarketData; set => allowMarketData = value; }

	[Browsable(false)]
	public bool AllowTrading { get => allowTrading; set => allowTrading = value; }

	[Browsable(false)]
	public bool CheckLoginOnConnect { get => checkLoginOnConnect; set => checkLoginOnConnect = value; }

	[Browsable(false)]
	public bool DisconnectOnEmptyMarketData { get => disconnectOnEmptyMarketData; set => disconnectOnEmptyMarketData = value; }

	[Browsable(false)]
	public string ServerTimeZone { get => serverTimeZone; set => serverTimeZone = value; }

	[Browsable(false)]
	public TimeSpan ServerOpenSessionTime { get => serverOpenSessionTime; set => serverOpenSessionTime = value; }

	[Browsable(false)]
	public TimeSpan ServerBeforeOpenSesionOffset { get => serverBeforeOpenSesionOffset; set => serverBeforeOpenSesionOffset = value; }

	[Browsable(false)]
	public TimeSpan ServerAfterOpenSesionOffset { get => serverAfterOpenSesionOffset; set => serverAfterOpenSesionOffset = value; }

	[Display(Name = "Login", GroupName = "Connector settings", Order = 20)]
	[Required(ErrorMessage = "Not specified.")]
	public string Login
	{
		get => this.login;
		set
		{
			this.login = value;
			// Name mirrors the login, so the connector's display name changes whenever the login
			// is set.
			this.Name = value;
		}
	}

	[Display(Name = "Password", GroupName = "Connector settings", Order = 30)]
	[Required(ErrorMessage = "Not specified.")]
	public SecureString Password { get => password; set => password = value; }

	/// <summary>
	/// Virtual so that variants can hide it, or expose a different server enum that casts into this
	/// value.
	/// </summary>
	[Display(Name = "Server", GroupName = "Connector settings", Order = 40)]
	public virtual RithmicServerType Server { get => this.server; set => server = value; }

	[Display(Name = "Aggregated quotes", GroupName = "Market data", Order = 50)]
	public bool AggregatedQuotes { get => aggregatedQuotes; set => aggregatedQuotes = value; }

	[Display(Name = "Connect via RTrader Pro", GroupName = "Market data", Order = 60,
		Description = "Requires a platform restart to apply changes")]
	public bool UsePluginConnection { get => usePluginConnection; set => usePluginConnection = value; }


	protected override void OnApplySettings(RithmicConnector connector)
	{
		connector.AllowMarketData = AllowMarketData;
		connector.AllowTrading = AllowTrading;
		connector.DisconnectOnEmptyMarketData = DisconnectOnEmptyMarketData;
		connector.CheckLoginOnConnect = CheckLoginOnConnect;

		// One server serves both market data and orders, and subclasses overwrite these after
		// calling base.
		connector.MarketDataServer = connector.OrdersServer = Server;

		// A null login stays null through ?., and surrounding whitespace is trimmed before the
		// credentials reach the connector.
		connector.MarketDataLogin = connector.OrdersLogin = Login?.Trim();
		connector.MarketDataPassword = connector.OrdersPassword = Password.ToSimpleString()?.Trim();

		connector.UsePluginConnection = UsePluginConnection;
		connector.AggregatedQuotes = AggregatedQuotes;

		connector.ServerTimeZone = ServerTimeZone;
		connector.ServerOpenSessionTime = ServerOpenSessionTime;
		connector.ServerBeforeOpenSesionOffset = ServerBeforeOpenSesionOffset;
		connector.ServerAfterOpenSesionOffset = ServerAfterOpenSesionOffset;
	}

	/// <summary>
	/// Example: login demo1 on RithmicPaperChicago gives "Rithmic demo1 [RithmicPaperChicago]".
	/// </summary>
	public override string ToString() =>
		$"Rithmic {this.Login} [{this.Server}]";
}
