/*
 * Sets up dxFeed access without credentials: the quote endpoint comes from AppSettings,
 * instruments update every seven days, and no authenticator is created.
 */
using System;
using System.ComponentModel;
using Utils.Common.Network;

namespace BRARIVIA.DxFeed
{
	[DisplayName("dxFeed (no auth)")]
	public class DxFeedNoAuthConnectorSettings : BaseDxFeedConnectorSettings
	{
		public DxFeedNoAuthConnectorSettings()
		{
			EndPoint = AppSettings.QuoteUri.ToEndPoint();
			InstrumentsUpdatePeriod = TimeSpan.FromDays(7);
		}

		protected override IDxFeedAuthenticator CreateAuthenticator(DxFeedConnector connector) => null;
	}
}
