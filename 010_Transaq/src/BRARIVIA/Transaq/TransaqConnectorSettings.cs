/*
 * Holds the user-editable settings for a Transaq connection and pushes them onto a
 * TransaqConnector. The attributes on each property drive a settings editor: they set its label,
 * group, display order and whether it is required. The server field is offered a fixed list of
 * host:port choices. The constructor fills in defaults, and the properties keep values in plain
 * backing fields. OnApplySettings copies every value to the connector in one pass, splitting the
 * endpoint string into address and port and turning the secure password into plain text, while
 * ToString builds a readable label from the login and endpoint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using OBVENO.DataFeedsCore;
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Network;

namespace BRARIVIA.Transaq
{
    [DisplayName("Transaq")]
    [Category("Russian market")]
    [HelpLink("https://support.example/knowledge-bases/2/articles/427-podklyuchenie-k-transaq-connector")]
    public class TransaqConnectorSettings : BaseConnectorSettings<TransaqConnector>, ILoginPasswordConnectorSettings
    {
        private string login;
        private TransaqConnectionType connectionType;
        private string endPoint;
        /// <summary>
        /// Kept as a SecureString while in the settings and only turned into plain text when
        /// applied to the connector.
        /// </summary>
        private SecureString password;
        private int id;
        private TransaqLogLevel loggingLevel;
        private TPlusLimits tPlusLimit;
        private bool useCreditForForts;

        /// <summary>
        /// Defaults are a real account, normal logging, connector id 1 and net T+ limits. EndPoint,
        /// Login and Password stay null until assigned, and the editor marks them as required.
        /// </summary>
        public TransaqConnectorSettings()
        {
            ConnectionType = TransaqConnectionType.Real;
            LoggingLevel = TransaqLogLevel.Normal;
            TransaqId = 1;
            TPlusLimit = TPlusLimits.Net;
        }

        public override ConnectorFeatures Features => ConnectorFeatures.Simple;

        /// <summary>
        /// True only for the Demo account type, so both Real and HFT count as live connections.
        /// </summary>
        public override bool IsDemo => ConnectionType == TransaqConnectionType.Demo;

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TransaqAccountType),
            GroupName = nameof(Strings.ConnectionSettings), Order = 10)]
        public TransaqConnectionType ConnectionType
        {
            get => connectionType;
            set => connectionType = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Server1),
            GroupName = nameof(Strings.ConnectionSettings), Order = 20)]
        [Required(ErrorMessage = "Not specified.")]
        [Editor(typeof(EndPointItemsSource), typeof(EndPointItemsSource))]
        public string EndPoint
        {
            get => endPoint;
            set => endPoint = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Login),
            GroupName = nameof(Strings.ConnectionSettings), Order = 30)]
        [Required(ErrorMessage = "Not specified.")]
        public string Login
        {
            get => login;
            set
            {
                login = value;
                // Also sets the base Name, so the connection's name follows the login each time it
                // changes.
                Name = value;
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Password),
            GroupName = nameof(Strings.ConnectionSettings), Order = 40)]
        [Required(ErrorMessage = "Not specified.")]
        public SecureString Password
        {
            get => password;
            set => password = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TransaqConnectorId),
            GroupName = nameof(Strings.ConnectionSettings), Order = 50)]
        public int TransaqId
        {
            get => id;
            set => id = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TransaqLoggingLevel),
            GroupName = nameof(Strings.ConnectionSettings), Order = 60)]
        public TransaqLogLevel LoggingLevel
        {
            get => loggingLevel;
            set => loggingLevel = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PortfolioLimitType),
            GroupName = nameof(Strings.StockTrading), Order = 70)]
        public TPlusLimits TPlusLimit
        {
            get => tPlusLimit;
            set => tPlusLimit = value;
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TransaqUseCreditForForts),
            GroupName = nameof(Strings.FuturesTrading), Order = 90)]
        public bool UseCreditForForts
        {
            get => useCreditForForts;
            set => useCreditForForts = value;
        }

        /// <summary>
        /// EndPoint and Password must be set before this runs, because both are used directly here
        /// with no fallback value.
        /// </summary>
        protected override void OnApplySettings(TransaqConnector connector)
        {
            // The host:port text, such as one of the editor's choices, is parsed once, and its
            // address and port are then assigned separately. For example, "host:3900" gives
            // address host and port 3900.
            var endpoint = EndPoint.ToEndPoint();

            connector.Address = endpoint.GetAddress();
            connector.Port = endpoint.GetPort();
            connector.ConnectionType = ConnectionType;
            connector.Login = Login;
            // The connector's Password takes an ordinary string, so the secure value is converted
            // here.
            connector.Password = Password.ToSimpleString();
            connector.TransaqLogLevel = LoggingLevel;
            connector.TransaqId = TransaqId;
            connector.TPlusLimit = TPlusLimit;
            connector.UseCreditForForts = UseCreditForForts;
        }

        public override string ToString()
        {
            // For example, Login "trader" and EndPoint "host:3900" give "<display
            // name>:trader@host:3900:<service name>", with both outer parts taken from localized
            // resources.
            return $"{Strings.TransaqConnectorDisplayName}:{Login}@{EndPoint}:{Strings.TransaqConnectorServiceName}";
        }

        /// <summary>
        /// Supplies the choices for the EndPoint editor. Each tuple pairs a localized label with
        /// the host:port string that EndPoint receives when that item is picked.
        /// </summary>
        private sealed class EndPointItemsSource : ItemsSource
        {
            /// <summary>
            /// Builds a new array on every call. Two entries share the same label but point to
            /// different hosts.
            /// </summary>
            public override IEnumerable<Tuple<string, object>> GetValues() =>
                new Tuple<string, object>[]
                {
                    new Tuple<string, object>(Strings.TransaqConnectorEndpointCompanies, "tr-2.finam.ru:3900"),
                    new Tuple<string, object>(Strings.TransaqConnectorEndpointFreedomFinance, "trade3.ffin.kz:443"),
                    new Tuple<string, object>(Strings.TransaqConnectorEndpointOpengate, "tr.open-broker.ru:3939"),
                    new Tuple<string, object>(Strings.TransaqConnectorEndpointBCS, "85.192.1.250:491"),
                    new Tuple<string, object>(Strings.TransaqConnectorEndpointInvestorSpace, "trade.i-ispace.com:443"),
                    new Tuple<string, object>(Strings.TransaqConnectorEndpointInvestorSpace, "ttrade.i-ispace.com:443"),
                    new Tuple<string, object>(Strings.TransaqConnectorEndpointOctans, "transaq.bankoctans.ru:3939"),
                    new Tuple<string, object>(Strings.TransaqConnectorEndpointPromselstroyBank, "tapp.psbank.ru:3236"),
                    new Tuple<string, object>(Strings.TransaqConnectorEndpointArmscg, "tr-2.arms.ru:443")
                };
        }
    }
}
