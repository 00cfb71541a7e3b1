/*
 * Presents the server as a TstRithmicServerType that defaults to TSTEurope and is stored by cast
 * in the hidden inherited Server. The wrapper is ignored by JSON, so only Server persists.
 * Applying settings reruns the base copy and then reassigns MarketDataServer from that value.
 */
namespace BRARIVIA.Rithmic;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using Newtonsoft.Json;

[DisplayName("Rithmic (TST)")]
public class TstRithmicConnectorSettings : RithmicConnectorSettings
{
	public TstRithmicConnectorSettings()
	{
		TstServer = TstRithmicServerType.TSTEurope;
	}

	[Browsable(false)]
	public override RithmicServerType Server { get; set; }

	[Display(Name = "Server", GroupName = "Connector settings", Order = 40)]
	[JsonIgnore]
	public TstRithmicServerType TstServer
	{
		get => (TstRithmicServerType)this.Server;
		set => this.Server = (RithmicServerType)value;
	}

	protected override void OnApplySettings(RithmicConnector connector)
	{
		base.OnApplySettings(connector);

		connector.MarketDataServer = (RithmicServerType)this.TstServer;
	}
}
