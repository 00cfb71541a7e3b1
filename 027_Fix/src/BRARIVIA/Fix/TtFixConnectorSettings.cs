/*
 * Holds the settings for a Trading Technologies FIX connection, which uses two sessions, one for
 * prices and one for orders, each with its own server endpoint and CompIDs. The constructor seeds
 * local defaults and fixed CompIDs. OnApplySettings routes both sessions through stunnel: the
 * user's remote endpoints become the stunnel targets, while the connector itself connects to fixed
 * loopback ports. Login, password and account are shared by both sessions.
 */
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Core;
using BRARIVIA.Localization;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Security;

using Utils.Common;
using Utils.Common.Localization;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Fix
{
    [DisplayName("TT")]
    [Logo("TtLogo.png")]
    [Category("US and EU markets")]
    [HelpLink("https://support.tradinghelp.example/knowledge-bases/2/articles/344-podklyuchenie-k-tt")]
    public class TtFixConnectorSettings : BaseConnectorSettings<FixConnector>
    {
        #region Fields

        private string _login;
        private SecureString _password;
        private string _portfolioName;
        private EndPoint _priceEndPoint;
        private string _priceSenderCompId;
        private string _priceTargetCompId;
        private EndPoint _ordersEndPoint;
        private string _ordersSenderCompId;
        private string _ordersTargetCompId;

        #endregion

        #region Constructors

        /// <summary>
        /// Login starts as an empty string, which the Required attribute treats as not specified,
        /// so it must be filled in. PriceSenderCompID gets no default at all.
        /// </summary>
        public TtFixConnectorSettings()
        {
            PriceEndPoint = "127.0.0.1:2000".ToEndPoint();
            OrdersEndPoint = "127.0.0.1:3000".ToEndPoint();
            // Password starts as an empty SecureString rather than null.
            Login = string.Empty;
            Password = string.Empty.ToSecureString();
            PortfolioName = "TT 5.x";
            OrdersSenderCompID = "TTORD";
            OrdersTargetCompID = "TTGW";
            PriceTargetCompID = "TTMD";
        }

        #endregion

        #region Public Properties

        public override ConnectorFeatures Features => ConnectorFeatures.MarketData | ConnectorFeatures.Canceling | ConnectorFeatures.Repricing;

        [Display(Name = "Login", GroupName = "1. Common", Order = 20)]
        [Required(ErrorMessage = "Not specified.")]
        public string Login
        {
            get { return _login; }
            set { _login = value; }
        }

        [Display(Name = "Password", GroupName = "1. Common", Order = 30)]
        [Required(ErrorMessage = "Not specified.")]
        public SecureString Password
        {
            get { return _password; }
            set { _password = value; }
        }

        [Display(Name = "Account name", GroupName = "1. Common", Order = 40)]
        [Required(ErrorMessage = "Not specified.")]
        public string PortfolioName
        {
            get { return _portfolioName; }
            set { _portfolioName = value; }
        }

        [Display(Name = "Server address", GroupName = "2. Price connection settings", Order = 50)]
        [Required(ErrorMessage = "Not specified.")]
        public EndPoint PriceEndPoint
        {
            get { return _priceEndPoint; }
            set { _priceEndPoint = value; }
        }

        [Display(Name = "SenderCompID", GroupName = "2. Price connection settings", Order = 60)]
        [Required(ErrorMessage = "Not specified.")]
        public string PriceSenderCompID
        {
            get { return _priceSenderCompId; }
            set { _priceSenderCompId = value; }
        }

        [Display(Name = "TargetCompID", GroupName = "2. Price connection settings", Order = 70)]
        [Required(ErrorMessage = "Not specified.")]
        public string PriceTargetCompID
        {
            get { return _priceTargetCompId; }
            set { _priceTargetCompId = value; }
        }

        [Display(Name = "Server address", GroupName = "3. Order connection settings", Order = 80)]
        [Required(ErrorMessage = "Not specified.")]
        public EndPoint OrdersEndPoint
        {
            get { return _ordersEndPoint; }
            set { _ordersEndPoint = value; }
        }

        [Display(Name = "SenderCompID", GroupName = "3. Order connection settings", Order = 90)]
        [Required(ErrorMessage = "Not specified.")]
        public string OrdersSenderCompID
        {
            get { return _ordersSenderCompId; }
            set { _ordersSenderCompId = value; }
        }

        [Display(Name = "TargetCompID", GroupName = "3. Order connection settings", Order = 100)]
        [Required(ErrorMessage = "Not specified.")]
        public string OrdersTargetCompID
        {
            get { return _ordersTargetCompId; }
            set { _ordersTargetCompId = value; }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Turns on stunnel and sets the executor and market-data addresses in pairs: the remote
        /// server is the stunnel target, and the loopback port is where the connector connects.
        /// </summary>
        protected override void OnApplySettings(FixConnector connector)
        {
            connector.LoggerName = "FIX";
            connector.ConnecionType = FixConnecionType.TradingTechnologies;
            connector.UseStunnel = true;

            // The user's order server becomes the stunnel target, while the connector's executor
            // session connects to local port 11702.
            connector.StunnelExecutorAddress = OrdersEndPoint.GetAddress();
            connector.StunnelExecutorPort = OrdersEndPoint.GetPort();
            connector.ExecutorAddress = "127.0.0.1";
            connector.ExecutorPort = 11702;

            // The price session follows the same pattern, with local port 11703. It must differ
            // from the order port so the two tunnels do not clash.
            connector.StunnelMarketDataAddress = PriceEndPoint.GetAddress();
            connector.StunnelMarketDataPort = PriceEndPoint.GetPort();
            connector.MarketDataAddress = "127.0.0.1";
            connector.MarketDataPort = 11703;

            connector.Login = Login;
            connector.Password = Password.ToSimpleString();
            // SenderId is taken from the order session, while each session gets its own target
            // CompID through TargetExecutor and TargetMarketData.
            connector.SenderId = OrdersSenderCompID;
            connector.TargetExecutor = OrdersTargetCompID;
            connector.TargetMarketData = PriceTargetCompID;
            connector.PortfolioName = PortfolioName;

            // Enables the separate price session configured above; without it only the order
            // connection would be used.
            connector.UseMarketDataConnection = true;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Shown as "TT, login, price endpoint, order endpoint".
        /// </summary>
        public override string ToString()
        {
            return $"TT, {Login}, {PriceEndPoint}, {OrdersEndPoint}";
        }

        #endregion
    }
}
