/*
 * Holds the server, login and password a connector needs, and pushes them onto a connector when
 * settings are applied. A new instance starts on the simulation endpoint, so IsDemo is true until
 * the endpoint changes. The nested items source gives the Server editor its list of choices.
 */
namespace BRARIVIA.GainFutures
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Net;
	using System.Security;

	using BRARIVIA.Attributes;
	using BRARIVIA.Attributes.Restrictions;
	using BRARIVIA.Core;
	using BRARIVIA.Localization;

	using Utils.Common;
	using Utils.Common.Network;

	/// <summary>
	/// These attributes control how the connector is grouped, labelled and illustrated where
	/// connectors are picked.
	/// </summary>
	[Category("US and EU markets")]
	[DisplayName("GAIN Futures")]
	[HelpLink("https://support.example/knowledge-bases/2/articles/5756-podklyuchenie-k-gain-futures-oec")]
	[Logo("GainFuturesLogo.png")]
	public class GainFuturesConnectorSettings : BaseConnectorSettings<GainFuturesConnector>, ILoginPasswordConnectorSettings
	{
		/// <summary>
		/// ProdEndPoint and SimEndPoint are the two choices the Server editor offers.
		/// </summary>
		public static readonly EndPoint ProdEndPoint = "tcp://flx4-tr.dctua.net:20001".ToEndPoint();
		public static readonly EndPoint SimEndPoint = "tcp://flx4-tr.dctua.net:20501".ToEndPoint();
		public static readonly EndPoint ApiEndPoint = "tcp://api.itsfutures.com:80".ToEndPoint();

		private string login;
		private EndPoint endPoint;
		private SecureString password;

        public GainFuturesConnectorSettings()
		{
            // Starting on SimEndPoint means an untouched settings object reports IsDemo as true.
            this.EndPoint = GainFuturesConnectorSettings.SimEndPoint;
		}

		/// <summary>
		/// The flags are combined with bitwise OR, so the connector advertises all four features at
		/// once.
		/// </summary>
		public override ConnectorFeatures Features => ConnectorFeatures.History | ConnectorFeatures.Orders | ConnectorFeatures.Portfolios | ConnectorFeatures.MarketData;

		/// <summary>
		/// Demo mode is derived from the endpoint rather than stored, so picking LIVE in the editor
		/// turns IsDemo false.
		/// </summary>
		public override Boolean IsDemo => this.EndPoint.IsEqualTo(SimEndPoint);

		#region DataAnnotations properties

		/// <summary>Адрес сервера для подключения.</summary>
		[Display(Name = "Server", GroupName = "Connector settings", Order = 10)]
		[Editor(typeof(EndPointItemsSource), typeof(EndPointItemsSource))]
		[Required(ErrorMessage = "Not specified.")]
		public EndPoint EndPoint
		{
			get => this.endPoint;
			set => this.endPoint = value;
		}

		/// <summary>Логин для подключения.</summary>
		[Display(Name = "Login", GroupName = "Connector settings", Order = 20)]
		[Required(ErrorMessage = "Not specified.")]
		public String Login
		{
			get => this.login;
			set
			{
				this.login = value;
                // Setting Login also overwrites Name, so the settings are named after the account.
                this.Name = value;
			}
		}

		/// <summary>Пароль для подключения.</summary>
		[Display(Name = "Password", GroupName = "Connector settings", Order = 30)]
		[Required(ErrorMessage = "Not specified.")]
		public SecureString Password
		{
			get => this.password;
			set => this.password = value;
		}

		#endregion

		/// <summary>
		/// Values are assigned straight onto the connector, with no checks beyond the Required
		/// attributes on the properties.
		/// </summary>
		protected override void OnApplySettings(GainFuturesConnector connector)
		{
            connector.EndPoint = this.EndPoint;
            connector.Login = this.Login;
			connector.Password = this.Password;
		}

		/// <summary>
		/// Each yielded pair is a label and an endpoint: "LIVE" maps to ProdEndPoint and
		/// "SIMULATION" maps to SimEndPoint.
		/// </summary>
		private sealed class EndPointItemsSource : ItemsSource
		{
			public override IEnumerable<Tuple<String, Object>> GetValues()
			{
				yield return new("LIVE", GainFuturesConnectorSettings.ProdEndPoint);
				yield return new("SIMULATION", GainFuturesConnectorSettings.SimEndPoint);	
			}	
		}
	}
}
