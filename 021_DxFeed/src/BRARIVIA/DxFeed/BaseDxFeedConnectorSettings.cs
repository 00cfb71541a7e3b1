/*
 * Holds the options for a DxFeed connector and copies them onto a DxFeedConnector. The Display,
 * Range and Required attributes tell a settings editor how to group, order and validate the
 * properties. Browsable(false) hides some properties from that editor, but they are still applied.
 * OnApplySettings pushes every option except the display name onto the connector and its
 * InstrumentProfilesManager. It gets the authenticator from the subclass through
 * CreateAuthenticator, which runs again on each apply. CheckSupported refuses the connector where
 * .NET websockets are unavailable.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Security;
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Network;
using Utils.Common.SystemInformation;

namespace BRARIVIA.DxFeed
{
	[Logo("dxFeedLogo.png")]
	[Category("US and EU markets")]
	[HelpLink("https://support.example/knowledge-bases/2/articles/26375-podklyuchenie-dxfeed")]
	public abstract class BaseDxFeedConnectorSettings : BaseConnectorSettings<DxFeedConnector>
	{
		/// <summary>
		/// Marked Required through the EndPoint property, so validation rejects null.
		/// OnApplySettings assigns it to the connector's DataEndPoint.
		/// </summary>
		private EndPoint endPoint;

		private int depthLevelsCount;

		private string instrumentsLogin;

		private SecureString instrumentsPassword;

		private TimeSpan instrumentsUpdatePeriod;

		private int bidAskQueueSize;

		private bool checkExchangeOnSearchSecurities;

		/// <summary>
		/// Starts true and 30. The 30 lies inside the 1–300 Range declared on DaysWithFullVolume.
		/// </summary>
		private bool alignToSession = true;

		private int daysWithFullVolume = 30;

		/// <summary>
		/// Only candle history is advertised as a feature.
		/// </summary>
		public override ConnectorFeatures Features
		{
			get
			{
				return ConnectorFeatures.CandlesHistory;
			}
		}

		/// <summary>
		/// Has no backing field and reads and writes the base Name directly, so renaming here
		/// renames the settings object.
		/// </summary>
		[Display(Name = "DisplayName", GroupName = "Common", ResourceType = typeof(Strings), Order = 5)]
		public string DisplayName
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}

		[Display(Name = "DataServer", GroupName = "Common", ResourceType = typeof(Strings), Order = 10)]
		[Required(ErrorMessageResourceName = "NotSpecified", ErrorMessageResourceType = typeof(Strings))]
		public EndPoint EndPoint
		{
			get
			{
				return endPoint;
			}
			set
			{
				endPoint = value;
			}
		}

		[Display(Name = "AlignToSession", GroupName = "Common", Description = "AlignToSessionDescription", ResourceType = typeof(Strings), Order = 70)]
		public bool AlignToSession
		{
			get
			{
				return alignToSession;
			}
			set
			{
				alignToSession = value;
			}
		}

		/// <summary>
		/// Range(1, 300) is checked only by attribute validation. The setter itself stores any int,
		/// including 0 or negatives.
		/// </summary>
		[Range(1, 300)]
		[Display(Name = "DaysBackWithVolumes", GroupName = "Limits", Description = "DaysBackWithVolumesDescription", ResourceType = typeof(Strings), Order = 100)]
		public int DaysWithFullVolume
		{
			get
			{
				return daysWithFullVolume;
			}
			set
			{
				daysWithFullVolume = value;
			}
		}

		/// <summary>
		/// Here 0 is allowed, unlike DaysWithFullVolume.
		/// </summary>
		[Range(0, 1000)]
		[Display(Name = "DepthLevelsCount", GroupName = "Limits", ResourceType = typeof(Strings), Order = 110)]
		public int DepthLevelsCount
		{
			get
			{
				return depthLevelsCount;
			}
			set
			{
				depthLevelsCount = value;
			}
		}

		/// <summary>
		/// Hidden from the editor, but OnApplySettings still copies it to
		/// InstrumentProfilesManager.Login.
		/// </summary>
		[Display(Name = "Login", GroupName = "InstrumentProfiles", ResourceType = typeof(Strings), Order = 70)]
		[Browsable(false)]
		public string InstrumentsLogin
		{
			get
			{
				return instrumentsLogin;
			}
			set
			{
				instrumentsLogin = value;
			}
		}

		[Display(Name = "Password", GroupName = "InstrumentProfiles", ResourceType = typeof(Strings), Order = 80)]
		[Browsable(false)]
		public SecureString InstrumentsPassword
		{
			get
			{
				return instrumentsPassword;
			}
			set
			{
				instrumentsPassword = value;
			}
		}

		/// <summary>
		/// The mask shows the value as days.hours:minutes:seconds. For example, 1.02:30:00 is one
		/// day, two hours and thirty minutes.
		/// </summary>
		[Display(Name = "UpdateInterval", GroupName = "InstrumentProfiles", ResourceType = typeof(Strings), Order = 90)]
		[Mask(MaskTypes.TimeSpan, "d.HH:mm:ss")]
		[Browsable(false)]
		public TimeSpan InstrumentsUpdatePeriod
		{
			get
			{
				return instrumentsUpdatePeriod;
			}
			set
			{
				instrumentsUpdatePeriod = value;
			}
		}

		[Browsable(false)]
		public int BidAskQueueSize
		{
			get
			{
				return bidAskQueueSize;
			}
			set
			{
				bidAskQueueSize = value;
			}
		}

		[Browsable(false)]
		public bool CheckExchangeOnSearchSecurities
		{
			get
			{
				return checkExchangeOnSearchSecurities;
			}
			set
			{
				checkExchangeOnSearchSecurities = value;
			}
		}

		/// <summary>
		/// Where the instrument profiles and the candle history are downloaded from; when empty the connector
		/// takes its provider's addresses from the data server's name.
		/// </summary>
		[Browsable(false)]
		public string IpfEndPoint { get; set; }

		[Browsable(false)]
		public string CandleDataEndPoint { get; set; }

		/// <summary>
		/// Fields not set here keep their type defaults: depth 0, null login and password,
		/// TimeSpan.Zero update period, null endpoints.
		/// </summary>
		protected BaseDxFeedConnectorSettings()
		{
			BidAskQueueSize = 10;
			CheckExchangeOnSearchSecurities = true;
		}

		/// <summary>
		/// CreateAuthenticator is called after the three endpoints are assigned, so the subclass
		/// receives a connector whose endpoints are already set.
		/// </summary>
		protected override void OnApplySettings(DxFeedConnector connector)
		{
			connector.DataEndPoint = EndPoint;
			connector.IpfEndPoint = IpfEndPoint;
			connector.CandleDataEndPoint = CandleDataEndPoint;
			connector.Authenticator = CreateAuthenticator(connector);
			connector.BidAskQueueSize = BidAskQueueSize;
			connector.CheckExchangeOnSearchSecurities = CheckExchangeOnSearchSecurities;
			connector.DaysBackWithFullVolume = DaysWithFullVolume;
			connector.DepthLevelsCount = DepthLevelsCount;
			connector.AlignToSession = AlignToSession;
			connector.InstrumentProfilesManager.Login = InstrumentsLogin;
			connector.InstrumentProfilesManager.Password = InstrumentsPassword;
			connector.InstrumentProfilesManager.UpdatePeriod = InstrumentsUpdatePeriod;
		}

		public override bool CheckSupported(out string errorMessage)
		{
			errorMessage = null;
			// A false result comes with the localized OsNotSupported message. On success
			// errorMessage stays null.
			if (!EnvironmentHelper.IsDotNetWebsocketsSupported())
			{
				errorMessage = Strings.OsNotSupported;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Called once per OnApplySettings. Each implementation decides how the connector
		/// authenticates.
		/// </summary>
		protected abstract IDxFeedAuthenticator CreateAuthenticator(DxFeedConnector connector);

		public override string ToString()
		{
			// Places the endpoint's address-with-port text between two looked-up strings.
			return StringLookup.GetString(1062881782) + NetworkExtensions.GetAddressWithPort(EndPoint) + StringLookup.GetString(1062881761);
		}
	}
}
