/*
 * Hides the server choice and, after the base copy, points both the market-data and order servers
 * at the server value 1000, whatever Server holds.
 */
namespace BRARIVIA.Rithmic;

using System.ComponentModel;

[DisplayName("Rithmic (Test)")]
public class RithmicTestConnectorSettings : RithmicConnectorSettings
{
	[Browsable(false)]
	public override RithmicServerType Server { get; set; }

	protected override void OnApplySettings(RithmicConnector connector)
	{
		base.OnApplySettings(connector);


		connector.MarketDataServer = (RithmicServerType)1000;
		connector.OrdersServer = (RithmicServerType)1000;
	}
}
