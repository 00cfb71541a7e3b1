/*
 * Stores the server choice as a RenvaTiaServerType by casting it into the inherited Server, which
 * is hidden from the grid. Applying settings runs the base copy first, then sets the market-data
 * server from that same value.
 */
namespace BRARIVIA.Rithmic;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using Newtonsoft.Json;

[DisplayName("TheRenvaTia Rithmic")]
public class RenvaTiaRithmicConnectorSettings : RithmicConnectorSettings
{
	public RenvaTiaRithmicConnectorSettings()
	{
		// Goes through RenvaTiaServer, which writes Server, so the default is stored in Server.
		RenvaTiaServer = RenvaTiaServerType.RithmicPaperChicago;
	}

	[Browsable(false)]
	public override RithmicServerType Server { get; set; }

	/// <summary>
	/// JsonIgnore is needed because the value lives in Server, so only Server gets serialized.
	/// </summary>
	[Display(Name = "Server", GroupName = "Connector settings", Order = 40)]
	[JsonIgnore]
	public RenvaTiaServerType RenvaTiaServer
	{
		get => (RenvaTiaServerType)this.Server;
		set => this.Server = (RithmicServerType)value;
	}

	protected override void OnApplySettings(RithmicConnector connector)
	{
		base.OnApplySettings(connector);

		connector.MarketDataServer = (RithmicServerType)this.RenvaTiaServer;
	}
}
