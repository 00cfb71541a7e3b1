/*
 * Holds the user-editable settings for a FIX connection of type FixConnecionType.Cts and copies
 * them onto a FixConnector when the base class applies them. The constructor fills in a simulated
 * account type, a default server endpoint and a default firm. The Display and Required attributes
 * control how each property is grouped, ordered and validated in a settings form. OnApplySettings
 * then hands the chosen EndPoint to the connector's stunnel fields and points the connector itself
 * at a fixed loopback address.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Security;

using OBVENO.DataFeedsCore;

using BRARIVIA.Attributes;
using BRARIVIA.Core;

using QuickFix;
using QuickFix.Fields;

using Utils.Common;
using Utils.Common.Network;

namespace BRARIVIA.Fix
{
    [DisplayName("CTS")]
    [System.ComponentModel.Category("US and EU markets")]
    [Logo("CtsLogo.png")]
    [HelpLink("https://support.example/knowledge-bases/2/articles/458-podklyuchenie-t4-cts")]
    public class CtsFixConnectorSettings : BaseConnectorSettings<FixConnector>, ILoginPasswordConnectorSettings
    {
        #region Fields

        private string _login;
        private CtsAccountTypes _accountType;
        private EndPoint _endPoint;
        private SecureString _password;
        private string _firm;

        #endregion

        #region Constructor

        public CtsFixConnectorSettings()
        {
            // Starting on Sim makes IsDemo true until another account type is chosen.
            AccountType = CtsAccountTypes.Sim;
            EndPoint = "fix2.pelvaria.ru:10222".ToEndPoint();
            Firm = "CTSTechPLC";
        }

        #endregion

        public override ConnectorFeatures Features => ConnectorFeatures.History | ConnectorFeatures.Level2 | ConnectorFeatures.Position;
        public override bool IsDemo => AccountType == CtsAccountTypes.Sim;

        #region Properties

        [Display(Name = "Account type", GroupName = "Connector settings", Order = 5)]
        public CtsAccountTypes AccountType { get => _accountType; set => _accountType = value; }

        [Display(Name = "Server address", GroupName = "Connector settings", Order = 10)]
        [Required(ErrorMessage = "Not specified.")]
        public EndPoint EndPoint { get => _endPoint; set => _endPoint = value; }

        [Display(Name = "Login", GroupName = "Connector settings", Order = 20)]
        [Required(ErrorMessage = "Not specified.")]
        public string Login { get => _login; set { _login = value; Name = value; } }

        [Display(Name = "Password", GroupName = "Connector settings", Order = 30)]
        [Required(ErrorMessage = "Not specified.")]
        public SecureString Password { get => _password; set => _password = value; }

        [Display(Name = "Firm", GroupName = "Connector settings", Order = 40)]
        [Required(ErrorMessage = "Not specified.")]
        public string Firm { get => _firm; set => _firm = value; }
        #endregion

        #region Methods

        protected override void OnApplySettings(FixConnector connector)
        {
            connector.LoggerName = "Conn.Cts";
            connector.ConnecionType = FixConnecionType.Cts;

            connector.UseStunnel = true;
            connector.StunnelAddress = EndPoint.GetAddress();
            connector.StunnelPort = EndPoint.GetPort(); 
            
            // The SecureString is turned into plain text here because the connector's Password
            // takes a string.
            connector.Password = Password.ToSimpleString();
            connector.Login = Login;

            connector.CtsAccountType = AccountType;
            // The firm value is passed on as the connector's target executor identifier.
            connector.TargetExecutor = Firm;


            connector.Address = "127.0.0.1";
            connector.Port = 10443;
        }

        public override string ToString() => $"[CTS.Settings] Login: {Login}, EndPoint: {EndPoint}, IsDemo: ";

        #endregion
    }
}
