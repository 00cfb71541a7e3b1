/*
 * Holds the OKX connector's user settings (API credentials, demo flag, display and portfolio
 * names, and three endpoint addresses) and copies them into the connector's ApiSettings when the
 * base class applies settings. The Display attributes group and order the fields on a settings
 * form, Required marks the three credential fields as mandatory, and Browsable(false) hides the
 * endpoint addresses, which default to CoreConstants values. Features tells the host that this
 * connector supports server time, Level1 data and price offsets.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using BRARIVIA.Okx;
using Utils.Common;
#pragma warning disable 1591

namespace BRARIVIA.Okx
{
    [DisplayName(@"OKX")]
    [Category("Crypto")]
    public class OkxConnectorSettings : BaseConnectorSettings<OkxConnector>
    {
        #region Public properties

        public override ConnectorFeatures Features => ConnectorFeatures.ServerTime | ConnectorFeatures.Level1 | ConnectorFeatures.PriceOffset;
        
        /// <summary>
        /// The null! initialisers only silence nullable warnings; until a value is set, the fields
        /// really are null, which OnApplySettings handles.
        /// </summary>
        private SecureString _key = null!;
        private SecureString _secret = null!;
        private string _passphrase = null!;
        private bool _demoAccount = false;
        private string _portfolio = null!;

        [Display(Name = nameof(Strings.ApiKey), Description  = nameof(Strings.ApiKeyDescription), ResourceType = typeof(Strings), GroupName = nameof(Strings.Connection), Order = 1)]
        [Required(ErrorMessageResourceName = nameof(Strings.NotSpecified), ErrorMessageResourceType = typeof(Strings))]
        public SecureString Key
        {
            get => _key;
            set => _key = value;
        }

        [Display(Name = nameof(Strings.PrivateKey), ResourceType = typeof(Strings), GroupName = nameof(Strings.Connection), Order = 2)]
        [Required(ErrorMessageResourceName = nameof(Strings.NotSpecified), ErrorMessageResourceType = typeof(Strings))]
        public SecureString Secret
        {
            get => _secret;
            set => _secret = value;
        }
        
        [Display(Name = nameof(Strings.Passphrase), ResourceType = typeof(Strings), GroupName = nameof(Strings.Connection), Order = 3)]
        [Required(ErrorMessageResourceName = nameof(Strings.NotSpecified), ErrorMessageResourceType = typeof(Strings))]
        public string Passphrase
        {
            get => _passphrase;
            set => _passphrase = value;
        }
        
        [Display(Name = nameof(Strings.DemoAccount), ResourceType = typeof(Strings), GroupName = nameof(Strings.Settings), Order = 4)]
        public bool DemoAccount
        {
            get => _demoAccount;
            set => _demoAccount = value;
        }
        
        /// <summary>
        /// No field of its own: it reads and writes the base class Name, so renaming here renames
        /// the connection.
        /// </summary>
        [Display(Name = nameof(Strings.ConnectionName), Description  = nameof(Strings.ConnectionNameDescription), ResourceType = typeof(Strings), GroupName = nameof(Strings.Common), Order = 10)]
        public string DisplayName
        {
            get => Name;
            set => Name = value;
        }

        /// <summary>
        /// Unlike the credentials, this has no Required attribute, so it may stay null.
        /// </summary>
        [Display(Name = nameof(Strings.PortfolioName), Description  = nameof(Strings.PortfolioNameDescription), ResourceType = typeof(Strings), GroupName = nameof(Strings.Common), Order = 15)]
        public string PortfolioName
        {
            get => _portfolio;
            set => _portfolio = value;
        }

        /// <summary>
        /// The exchange's addresses; not shown in the settings form.
        /// </summary>
        [Browsable(false)]
        public string RestAddress { get; set; } = CoreConstants.ExchangeRestApi;

        /// <summary>
        /// Like RestAddress, this is hidden from the form and keeps its CoreConstants default
        /// unless code sets it.
        /// </summary>
        [Browsable(false)]
        public string PublicWebsocketAddress { get; set; } = CoreConstants.ExchangePublicWs;

        [Browsable(false)]
        public string PrivateWebsocketAddress { get; set; } = CoreConstants.ExchangePrivateWs;

        #endregion

        #region BaseConnectorSettings

        /// <summary>
        /// SecureString values are turned into plain strings with ToSimpleString, and a null key,
        /// secret or passphrase becomes an empty string rather than null. PortfolioName and the
        /// three addresses are passed through unchanged, so a null portfolio name reaches
        /// ApiSettings as null.
        /// </summary>
        protected override void OnApplySettings(OkxConnector connector)
        {
            connector.ApiSettings.Key = Key?.ToSimpleString() ?? string.Empty;
            connector.ApiSettings.Secret = Secret?.ToSimpleString() ?? string.Empty;
            connector.ApiSettings.PassPhrase = Passphrase ?? string.Empty;
            connector.ApiSettings.DemoAccount = DemoAccount;
            connector.ApiSettings.PortfolioName = PortfolioName;
            connector.ApiSettings.RestUrl = RestAddress;
            connector.ApiSettings.PublicWsUrl = PublicWebsocketAddress;
            connector.ApiSettings.PrivateWsUrl = PrivateWebsocketAddress;
        }

        #endregion
    }
}
