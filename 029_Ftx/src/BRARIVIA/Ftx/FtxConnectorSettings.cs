/*
 * Holds the user-editable options for an FTX connector and copies them onto a connector instance.
 * The Display attributes group, order and label each field in a settings form, with their texts
 * taken from the Strings resources. The Required and Range attributes declare the validation
 * limits. OnApplySettings overrides the base-class hook that receives the connector, and it pushes
 * the stored values into it.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using OBVENO.DataFeedsCore;
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common;

// ReSharper disable once CheckNamespace
namespace BRARIVIA.Ftx
{
	[DisplayName("FTX")]
	[Category("Crypto")]
	[HelpLink("https://support.example/ru/knowledge-bases/2/articles/55862-podklyuchenie-k-ftx")]
	public class FtxConnectorSettings : BaseConnectorSettings<FtxConnector>
	{
		private SecureString apiKey;
		private SecureString privateKey;
		private string subaccountName;
		private string portfolioName;
		private TierType tier;
		/// <summary>
		/// Both refresh intervals start at 10, which lies inside the 1 to 1000 range that their
		/// properties declare.
		/// </summary>
		private int stopOrderRefresh = 10;
		private int leverageRefresh = 10;

		public FtxConnectorSettings()
		{
		}
		
		/// <summary>
		/// The flags are combined with bitwise OR, so the connector advertises custom tickers,
		/// historical orders and stop orders together.
		/// </summary>
		public override ConnectorFeatures Features => ConnectorFeatures.AcceptCustomTickers | ConnectorFeatures.HistoricalOrders | ConnectorFeatures.StopOrders;
			

		/// <summary>
		/// The Required attribute marks the key as mandatory, and a missing value reports the
		/// NotSpecified resource text.
		/// </summary>
		[Display(GroupName = nameof(Strings.Connection), Name = nameof(Strings.ApiKey), Description = nameof(Strings.ApiKeyDescription), Order = 1, ResourceType = typeof(Strings))]
		[Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.NotSpecified))]
		public SecureString Key
		{
			get => apiKey;
			set => apiKey = value;
		}
		
		[Display(GroupName = nameof(Strings.Connection), Name = nameof(Strings.PrivateKey), Order = 2, ResourceType = typeof(Strings))]
		[Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.NotSpecified))]
		public SecureString Secret
		{
			get => privateKey;
			set => privateKey = value;
		}
		
		[Display(GroupName = nameof(Strings.Connection), Name = nameof(Strings.Subaccount), Description = nameof(Strings.SubaccountDescription), Order = 3, ResourceType = typeof(Strings))]
		public string SubaccountName
		{
			get => subaccountName;
			set => subaccountName = value;
		}

		/// <summary>
		/// DisplayName has no backing field of its own; it reads and writes the inherited Name, so
		/// OnApplySettings does not copy it.
		/// </summary>
		[Display(GroupName = nameof(Strings.Common), Name = nameof(Strings.ConnectionName), Description = nameof(Strings.ConnectionNameDescription), Order = 10, ResourceType = typeof(Strings))]
		public string DisplayName
		{
			get => Name;
			set => Name = value;
		}
		
		[Display(GroupName = nameof(Strings.Common), Name = nameof(Strings.PortfolioName), Description = nameof(Strings.PortfolioNameDescription), Order = 15, ResourceType = typeof(Strings))]
		public string PortfolioName
		{
			get => portfolioName;
			set => portfolioName = value;
		}
		
		[Display(GroupName = nameof(Strings.Common), Name = nameof(Strings.CommissionLevel), Order = 40, ResourceType = typeof(Strings))]
		[Range(0, 100)]
		public TierType Tier
		{
			get => tier;
			set => tier = value;
		}
		
		/// <summary>
		/// Values outside 1 to 1000 fail the declared Range check; the setter itself stores any int
		/// it is given.
		/// </summary>
		[Display(GroupName = nameof(Strings.Common), Name = nameof(Strings.StopOrdersRefresh), Order = 50, ResourceType = typeof(Strings))]
		[Range(1, 1000)]
		public int StopOrdersRefresh
		{
			get => stopOrderRefresh;
			set => stopOrderRefresh = value;
		}
		
		[Display(GroupName = nameof(Strings.Common), Name = nameof(Strings.LeverageRefresh), Order = 60, ResourceType = typeof(Strings))]
		[Range(1, 1000)]
		public int LeverageRefresh
		{
			get => leverageRefresh;
			set => leverageRefresh = value;
		}

		/// <summary>
		/// The key and secret are converted from SecureString by ToSimpleString before assignment,
		/// because the connector's ApiSettings receive the result rather than the SecureString.
		/// </summary>
		protected override void OnApplySettings(FtxConnector connector)
		{
			connector.ApiSettings.Key = Key.ToSimpleString();
			connector.ApiSettings.Secret = Secret.ToSimpleString();
			connector.SubaccountName = SubaccountName;
			connector.Tier = Tier;
			connector.StopOrdersRefresh = StopOrdersRefresh;
			connector.LeverageRefresh = LeverageRefresh;
			connector.PortfolioName = PortfolioName;
		}
	}
}
