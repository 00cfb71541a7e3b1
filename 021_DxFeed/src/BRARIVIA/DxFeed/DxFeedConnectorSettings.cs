/*
 * Builds dxFeed connection settings that log in through a remote token service. The constructor
 * fills in the default auth and quote endpoints, the properties hold the credentials, and
 * CreateAuthenticator passes all of them to a RemoteTokenAuthenticator when the connector asks for
 * one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Attributes;
using Utils.Common.Network;
using Utils.Common.TypeConverters;

namespace BRARIVIA.DxFeed
{
	[DisplayName("dxFeed")]
	public class DxFeedConnectorSettings : BaseDxFeedConnectorSettings, ILoginPasswordConnectorSettings
	{
		private string _login;
		private string _authEndPoint;
		private SecureString _password;

		public DxFeedConnectorSettings()
		{
			AuthEndPoint = AppSettings.StreamAuthUri;
			EndPoint = AppSettings.QuoteUri.ToEndPoint();
			// Zero here, while the no-auth settings use seven days.
			InstrumentsUpdatePeriod = TimeSpan.Zero;
		}

		[Display(Name = nameof(Strings.AuthServer),
				 GroupName = nameof(Strings.Common),
				 ResourceType = typeof(Strings),
				 Order = 25)]
		[Required(ErrorMessageResourceName = nameof(Strings.NotSpecified), ErrorMessageResourceType = typeof(Strings))]
		public string AuthEndPoint
		{
			get => _authEndPoint;
			set => _authEndPoint = value;
		}

		#region ILoginPasswordConnectorSettings Implementation

		[Display(Name = nameof(Strings.Login),
				 GroupName = nameof(Strings.Common),
				 ResourceType = typeof(Strings),
				 Order = 50)]
		public string Login
		{
			get => _login;
			set
			{
				_login = value;

				// The login is copied into Name only while Name is blank, so a name that is
				// already set, including one copied from an earlier login, is kept.
				if ( Name.IsNullOrWhiteSpace() )
					Name = _login;
			}
		}

		[Display(Name = nameof(Strings.Password),
				 GroupName = nameof(Strings.Common),
				 ResourceType = typeof(Strings),
				 Order = 60)]
		public SecureString Password
		{
			get => _password;
			set => _password = value;
		}

		#endregion

		protected override IDxFeedAuthenticator CreateAuthenticator(DxFeedConnector connector)
		{
			var authenticator = new RemoteTokenAuthenticator(connector);
			authenticator.SetServiceUrl(AuthEndPoint);
			authenticator.SetLogin(Login);
			// The SecureString is converted to a plain string because SetPassword is called with a
			// string.
			authenticator.SetPassword(Password.ToSimpleString());

			return authenticator;
		}
	}
}
