/*
 * Settings for a replay connector that offer only command cancellation and have no settings types.
 * OnCreateConnector builds the connector from the resolved ISecurityProvider and
 * ICachedHistoryMarketDataProvider, and applying settings changes nothing on it.
 */
using System.ComponentModel;

using OBVENO.DataFeedsCore;

using BRARIVIA.Core;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Docking.Extensions;

namespace BRARIVIA.Platform.Settings.Connectors;

[DisplayName("OBVENO Replay")]
[Category("Simulator")]
public sealed class ReplayConnectorSettings : BaseConnectorSettings
{
	public override ConnectorFeatures Features => ConnectorFeatures.CancelCommand;

	public override ConnectorSettingsTypes SettingsTypes => ConnectorSettingsTypes.None;

	protected override IDataFeedConnector OnCreateConnector(string dataPath) => new ReplayDataFeedConnector(this.Resolve<ISecurityProvider>(), this.Resolve<ICachedHistoryMarketDataProvider>());

	protected override void OnApplySettings(IDataFeedConnector connector)
	{
	}
}
