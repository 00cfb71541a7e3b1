/*
 * Copies plugin DLLs into the version 8 and version 7 custom-bin folders under My Documents, where
 * those folders exist, before the base class builds the connector. Version 8 receives two files
 * and version 7 one, and each copy is skipped when the destination already holds matching content.
 */
using System;
using System.ComponentModel;
using System.IO;
using OBVENO.DataFeedsCore;
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.NinjaTrader
{
	[DisplayName("Ninja Trader")]
	[Category("US and EU markets")]
	[LogoAttribute("NinjaLogo.png")]
	[Description("Open the NinjaTrader charts of all the instruments you plan to trade, using any time frame. Add the ADataFeeder indicator to the charts. ADataFeeder is installed automatically, when this connection is created. If you currently have NinjaTrader open, please restart.")]
	[HelpLinkAttribute("https://support.vendor.example/knowledge-bases/2/articles/361-podklyuchenie-k-ninjatrader")]
	public class NinjaConnectorSettings : BaseConnectorSettings<NinjaConnector>
	{
		public override ConnectorFeatures Features => ConnectorFeatures.MarketDepth | ConnectorFeatures.PriceLevelVolume | ConnectorFeatures.RealtimeTrading | ConnectorFeatures.OrderReplace;

		public override ConnectorSettingsTypes SettingsTypes => ConnectorSettingsTypes.ConnectorPlugin;

		protected override void OnApplySettings(NinjaConnector connector)
		{
		}

		protected override IDataFeedConnector OnCreateConnector(string dataPath)
		{
			// Any copy failure, such as a missing source file or a locked destination, is logged
			// and swallowed, so the base connector is still created.
			try
			{
				var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				var path1 = documents + "\\NinjaTrader 8";
				if (Directory.Exists(path1))
				{
					var library = "\\bin\\Custom\\BRARIVIA.NinjaTrader.dll";
					// Trimming the leading backslash makes the source a path relative to the
					// current directory, while the untrimmed suffix is appended to the folder to
					// form the destination.
					Copy(library.TrimStart('\\'), path1 + library);
					var api = "\\bin\\Custom\\OFTAPI.dll";
					Copy(api.TrimStart('\\'), path1 + api);
				}

				var path2 = documents + "\\NinjaTrader 7";
				if (Directory.Exists(path2))
				{
					var library7 = "\\bin\\Custom\\BRARIVIA.NinjaTrader.dll";
					Copy(library7.TrimStart('\\'), path2 + library7);
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "create Core INT", ex, true);
			}

			return base.OnCreateConnector(dataPath);
		}

		private void Copy(string s, string d)
		{
			// An existing destination is overwritten only when the GetMd5Hash values of the two
			// files' text differ.
			if (!File.Exists(d))
				File.Copy(s, d, true);
			else if (File.ReadAllText(s).GetMd5Hash() != File.ReadAllText(d).GetMd5Hash())
				File.Copy(s, d, true);
		}
	}
}
