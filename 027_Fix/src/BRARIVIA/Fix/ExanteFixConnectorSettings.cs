/*
 * Holds the settings for a FIX connection of type FixConnecionType.Exante, which uses two
 * sessions, one for prices and one for orders, each with its own endpoint and sender/target
 * CompIDs. The constructor seeds default endpoints and target CompIDs, and leaves the password and
 * both sender CompIDs empty for the user to fill in against the Required checks. OnApplySettings
 * copies the session identifiers onto a FixConnector and then picks the network route from
 * AccountType. A Live account connects straight to the configured endpoints, while any other
 * account type goes through stunnel, with the connector dialling fixed loopback ports.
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
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Fix
{
    [DisplayName("Exante")]
    [System.ComponentModel.Category("US and EU markets,Russian market")]
    [HelpLink("https://support.example/knowledge-bases/2/articles/10237-podklyuchenie-exante")]
    public class ExanteFixConnectorSettings : BaseConnectorSettings<FixConnector>
    {
        #region Fields

        /// <summary>
        /// Backs OrdersSenderCompID, whose setter also updates Name.
        /// </summary>
        private string _ordersSenderCompID;
        private ExanteAccountTypes _accountType;
        private SecureString _password;
        private EndPoint _priceEndPoint;
        private string _priceSenderCompID;
        private string _priceTargetCompID;
        private EndPoint _ordersEndPoint;
        private string _ordersTargetCompID;

        #endregion

        #region Constructor

        public ExanteFixConnectorSettings()
        {
            PriceEndPoint = "md.exante.eu:7003".ToEndPoint();
            OrdersEndPoint = "fix.exante.eu:4003".ToEndPoint();
            // An empty SecureString rather than null means Password has a value for ToSimpleString
            // in OnApplySettings until a caller assigns something else.
            Password = string.Empty.ToSecureString();
            OrdersSenderCompID = string.Empty;
            OrdersTargetCompID = "Exante";
            PriceSenderCompID = string.Empty;
            PriceTargetCompID = "MXidExanteMdsEv";
        }
        #endregion

        public override ConnectorFeatures Features => ConnectorFeatures.History | ConnectorFeatures.Level2 | ConnectorFeatures.Position;
        /// <summary>
        /// Only Demo counts as demo here, although OnApplySettings routes every non-Live account
        /// type through stunnel alike.
        /// </summary>
        public override bool IsDemo => AccountType == ExanteAccountTypes.Demo;

        #region Properties

        [Display(Name = "Account type", GroupName = @"1. Common", Order = 10)]
        public ExanteAccountTypes AccountType { get => _accountType; set => _accountType = value; }

        [Display(Name = "Password", GroupName = @"1. Common", Order = 30)]
        [Required(ErrorMessage = "Not specified.")]
        public SecureString Password { get => _password; set => _password = value; }

        [Display(Name = "Server address", GroupName = @"2. Price connection settings", Order = 50)]
        [Required(ErrorMessage = "Not specified.")]
        public EndPoint PriceEndPoint { get => _priceEndPoint; set => _priceEndPoint = value; }

        [Display(Name = "SenderCompID", GroupName = @"2. Price connection settings", Order = 60)]
        [Required(ErrorMessage = "Not specified.")]
        public string PriceSenderCompID { get => _priceSenderCompID; set => _priceSenderCompID = value; }

        [Display(Name = "TargetCompID", GroupName = @"2. Price connection settings", Order = 70)]
        [Required(ErrorMessage = "Not specified.")]
        public string PriceTargetCompID { get => _priceTargetCompID; set => _priceTargetCompID = value; }

        [Display(Name = "Server address", GroupName = @"3. Order connection settings", Order = 80)]
        [Required(ErrorMessage = "Not specified.")]
        public EndPoint OrdersEndPoint { get => _ordersEndPoint; set => _ordersEndPoint = value; }

        [Display(Name = "SenderCompID", GroupName = @"3. Order connection settings", Order = 90)]
        [Required(ErrorMessage = "Not specified.")]
        public string OrdersSenderCompID { get => _ordersSenderCompID; set { _ordersSenderCompID = value; Name = value; }}

        [Display(Name = "TargetCompID", GroupName = @"3. Order connection settings", Order = 100)]
        [Required(ErrorMessage = "Not specified.")]
        public string OrdersTargetCompID { get => _ordersTargetCompID; set => _ordersTargetCompID = value; }

        #endregion

        #region Methods

        protected override void OnApplySettings(FixConnector connector)
        {
            connector.LoggerName = "Conn.Exante";
            connector.ConnecionType = FixConnecionType.Exante;
            
            // The stream flag follows IsMarketDataEnabled, but UseMarketDataConnection below is
            // set true in every case.
            connector.MarketDataStreamEnabled = IsMarketDataEnabled;
            connector.SenderExecutor = OrdersSenderCompID;
            connector.TargetExecutor = OrdersTargetCompID;
            connector.Password = Password.ToSimpleString();

            connector.SenderMarketData = PriceSenderCompID;
            connector.TargetMarketData = PriceTargetCompID;
            connector.UseMarketDataConnection = true;

            // For Live, UseStunnel is false and the executor and market data address fields hold
            // the configured hosts. For example, the default endpoints give ExecutorPort 4003 and
            // MarketDataPort 7003.
            if (AccountType == ExanteAccountTypes.Live)
            {
                connector.UseStunnel = false;

                connector.ExecutorAddress = OrdersEndPoint.GetAddress();
                connector.ExecutorPort = OrdersEndPoint.GetPort();

                connector.MarketDataAddress = PriceEndPoint.GetAddress();
                connector.MarketDataPort = PriceEndPoint.GetPort();
            }
            else
            {
                connector.UseStunnel = true;

                connector.StunnelExecutorAddress = OrdersEndPoint.GetAddress();
                connector.StunnelExecutorPort = OrdersEndPoint.GetPort();

                connector.StunnelMarketDataAddress = PriceEndPoint.GetAddress();
                connector.StunnelMarketDataPort = PriceEndPoint.GetPort();

                connector.ExecutorAddress = "127.0.0.1";
                connector.ExecutorPort = 8101;

                connector.MarketDataAddress = "127.0.0.1";
                connector.MarketDataPort = 8100;
            }
        }

        public override string ToString() => $"[EXANTE.FIX.Settings] Orders: {OrdersEndPoint}, Market Data: {PriceEndPoint}, IsDemo: ";

        #endregion
    }
}
