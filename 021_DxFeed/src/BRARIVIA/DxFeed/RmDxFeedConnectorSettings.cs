/*
 * Base for settings that log in through an RM authentication server. A derived class passes the
 * server URI to the constructor, the login and password are stored as given, and
 * CreateAuthenticator combines all three into an RmAuthenticator.
 */
using System;
using System.Security;
using BRARIVIA.Core;
using Utils.Common;
using Utils.Common.Attributes;
using Utils.Common.Network;
using Utils.Common.TypeConverters;

namespace BRARIVIA.DxFeed
{
	public abstract class RmDxFeedConnectorSettings : BaseDxFeedConnectorSettings, ILoginPasswordConnectorSettings
	{
		private readonly string _rmUri;
		private string _login;
		private SecureString _password;

		protected RmDxFeedConnectorSettings(string rmUri)
		{
			if ( rmUri == null )
				throw new ArgumentNullException(nameof(rmUri));

			_rmUri = rmUri;
			EndPoint = AppSettings.RmQuoteUri.ToEndPoint();
		}

		public override ConnectorSettingsTypes SettingsTypes => default;

		#region ILoginPasswordConnectorSettings Implementation

		/// <summary>
		/// Unlike DxFeedConnectorSettings, setting Login leaves Name unchanged.
		/// </summary>
		public string Login
		{
			get { return _login; }
			set { _login = value; }
		}

		public SecureString Password
		{
			get { return _password; }
			set { _password = value; }
		}

		#endregion

		protected override IDxFeedAuthenticator CreateAuthenticator(DxFeedConnector connector)
		{
			var authenticator = new RmAuthenticator(connector);
			authenticator.SetAuthServer(_rmUri);
			authenticator.SetLogin(Login);
			authenticator.SetPassword(Password.ToSimpleString());

			return authenticator;
		}

		/// <summary>
		/// Shows the display name of the concrete derived type, not the name of this base class.
		/// </summary>
		public override string ToString() => GetType().GetDisplayName();
	}
}
