/*
 * Holds the server endpoint, login and password for an SBE simulator connection and copies them
 * onto an SbeConnector when settings are applied. The constructor prefills the endpoint from a
 * default address resource, and setting Login also sets the inherited Name. OnApplySettings splits
 * the endpoint into address and port and turns the password into a plain string.
 */
namespace BRARIVIA.Sbe
{
	using System;
	using System.Net;
	using System.Security;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;

	using Utils.Common;
	using Utils.Common.Network;

	using BRARIVIA.Core;
	using BRARIVIA.Sbe.Properties;

	[DisplayName("SBE")]
	[Category("Simulator")]
	public sealed class SbeConnectorSettings : BaseConnectorSettings<SbeConnector>, ILoginPasswordConnectorSettings
	{
		private string login;
		private EndPoint endPoint;
		private SecureString password;

		public SbeConnectorSettings()
		{
			this.EndPoint = Resources.DefaultAddress.ToEndPoint();
		}

		public override ConnectorFeatures Features => ConnectorFeatures.ShowSpecifyInstrumentPanel | ConnectorFeatures.UseRealtime | ConnectorFeatures.ShowServerAddress | ConnectorFeatures.ShowMarketDepth;

		[Display(Name = "Server address", GroupName = "Connector settings", Order = 10)]
		[Required(ErrorMessage = "Not specified.")]
		public EndPoint EndPoint
		{
			get => this.endPoint;
			set => this.endPoint = value;
		}

		[Display(Name = "Login", GroupName = "Connector settings", Order = 20)]
		[Required(ErrorMessage = "Not specified.")]
		public string Login
		{
			get => this.login;
			set
			{
				this.login = value;
				// Name mirrors the login, so a later change to Login overwrites any name set
				// before it.
				this.Name = value;
			}
		}

		[Display(Name = "Password", GroupName = "Connector settings", Order = 30)]
		[Required(ErrorMessage = "Not specified.")]
		public SecureString Password
		{
			get => this.password;
			set => this.password = value;
		}

		protected override void OnApplySettings(SbeConnector connector)
		{
			connector.Address = this.EndPoint.GetAddress();
			connector.Port = this.EndPoint.GetPort();
			connector.Login = this.Login;
			connector.Password = this.Password.ToSimpleString();
			// IsMarketDataEnabled is inherited from the base settings rather than declared in this
			// class.
			connector.MarketDataStreamEnabled = this.IsMarketDataEnabled;
		}

		/// <summary>
		/// The resource format string receives the login as argument 0 and the endpoint as argument
		/// 1.
		/// </summary>
		public override string ToString() => String.Format(
			Resources.SbeConnection_Format_Login0_EndPoint1,
			this.Login,
			this.EndPoint);
	}
}
