/*
 * Settings that authenticate with a user login and password through an HttpTokenAuthenticator. A
 * subclass constructor fixes the data endpoint, an environment number and an API token, and none
 * of these can be changed afterwards. The user supplies Login and Password. Every time the base
 * class applies settings, CreateAuthenticator builds a new authenticator from the stored token and
 * environment and the current credentials.
 */
using System;
using System.Net;
using System.Security;
using BRARIVIA.Core;
using Utils.Common;

namespace BRARIVIA.DxFeed
{
	public abstract class BaseRenvaTiaDxFeedConnectorSettings : BaseDxFeedConnectorSettings, ILoginPasswordConnectorSettings, IConnectorSettings
	{
		private readonly int environment;

		private readonly string token;

		private string login;

		private SecureString password;

		public override ConnectorSettingsTypes SettingsTypes
		{
			get
			{
				return ConnectorSettingsTypes.LoginAndPassword;
			}
		}

		public string Login
		{
			get
			{
				return login;
			}
			set
			{
				login = value;
			}
		}

		public SecureString Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		/// <summary>
		/// Throws ArgumentNullException for a null endpoint or token. The endpoint goes through the
		/// base EndPoint property, so the base OnApplySettings forwards it unchanged.
		/// </summary>
		protected BaseRenvaTiaDxFeedConnectorSettings(EndPoint dataEndPoint, int environment, string token)
		{
			if (dataEndPoint == null)
			{
				throw new ArgumentNullException(StringLookup.GetString(1062881769));
			}
			if (token == null)
			{
				throw new ArgumentNullException(StringLookup.GetString(1062881748));
			}
			this.environment = environment;
			this.token = token;
			EndPoint = dataEndPoint;
		}

		protected override IDxFeedAuthenticator CreateAuthenticator(DxFeedConnector connector)
		{
			HttpTokenAuthenticator authenticator = new HttpTokenAuthenticator(connector);
			authenticator.SetEndpointUrl(StringLookup.GetString(1062881731));
			authenticator.SetApiKey(token);
			authenticator.SetEnvironment(environment);
			authenticator.SetLogin(Login);
			// The secure password is turned into a plain string here, because the authenticator's
			// setter takes a string.
			authenticator.SetPassword(Password.ToSimpleString());
			return authenticator;
		}

		/// <summary>
		/// Overrides the base address-based text and returns the type's display name instead.
		/// </summary>
		public override string ToString()
		{
			return GetType().GetDisplayName();
		}
	}
}
