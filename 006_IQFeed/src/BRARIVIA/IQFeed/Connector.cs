/*
 * Holds the editable settings for an IQFeed connection and copies them onto an IQFeedConnector
 * when settings are applied. The constructor seeds a default IQConnect path and a loopback router
 * address. Setting the login also sets the inherited Name. OnApplySettings then transfers the
 * address, path, login and password to the connector. A small message class tagged with an
 * IqFeedMessageTypes value is also defined here.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using Utils.Common;

namespace BRARIVIA.IQFeed
{
    [DisplayName("IQFeed")]
    [LogoAttribute("IQFeedLogo.png")]
    [Category("US and EU markets")]
    [HelpLinkAttribute("https://support.example/knowledge-bases/2/articles/334-podklyuchenie-iqfeed")]
    public class IQFeedConnectorSettings : BaseConnectorSettings<IQFeedConnector>, ILoginPasswordConnectorSettings
    {
        private string _login;
        private string _iqConnectPath;
        private string _routerAddress;
        private System.Security.SecureString _password;

        public IQFeedConnectorSettings()
        {
            // Both defaults are set here because IQConnectPath and RouterAddress are marked
            // Browsable(false), so a property grid does not show them for editing.
            IQConnectPath = @"C:\Program Files (x86)\DTN\IQFeed\IQConnect.exe";
            RouterAddress = "127.0.0.1";
        }
        /// <summary>
        /// Only history download is reported as a capability of this connector.
        /// </summary>
        public override ConnectorFeatures Features
        {
            get
            {
                return ConnectorFeatures.GetHistory;
            }
        }

        [Browsable(false)]
        public string IQConnectPath
        {
            get
            {
                return _iqConnectPath;
            }
            set
            {
                _iqConnectPath = value;
            }
        }

        [Display(Name = "Router address", Order = 10)]
        [Required(ErrorMessage = "Not specified.")]
        [Browsable(false)]
        public string RouterAddress
        {
            get
            {
                return _routerAddress;
            }
            set
            {
                _routerAddress = value;
            }
        }

        [Display(Name = "Login", GroupName = "Connector settings", Order = 20)]
        [Required(ErrorMessage = "Not specified.")]
        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                _login = value;
                // The entry's display name follows the login, so renaming the login renames the
                // settings entry too.
                Name = value;
            }
        }
        

        [Display(Name = "Password", GroupName = "Connector settings", Order = 30)]
        [Required(ErrorMessage = "Not specified.")]
        public System.Security.SecureString Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        protected override void OnApplySettings(IQFeedConnector connector)
        {
            // RouterAddress is passed on as the connector's IQClientIp.
            connector.IQClientIp = RouterAddress;
            connector.IQConnectPath = IQConnectPath;
            connector.IQConnectLogin = Login;
            // The password leaves SecureString form here and reaches the connector as a plain
            // string.
            connector.IQConnectPassword = Password.ToSimpleString();
        }

        public override string ToString()
        {
            // For example, a login of "abc" gives "IQFeed abc".
            return "IQFeed " + Login;
        }
    }

    /// <summary>
    /// Carries only a message type.
    /// </summary>
    public class IqFeedMessage
    {
        private IqFeedMessageTypes _messageType;

        /// <summary>
        /// Тип сообщения.
        /// </summary>
        public IqFeedMessageTypes MessageType
        {
            get { return _messageType; }
            set { _messageType = value; }
        }
    }
}
