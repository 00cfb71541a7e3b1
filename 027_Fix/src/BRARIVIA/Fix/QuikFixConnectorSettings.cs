/*
 * Holds the user-edited settings for a Quik connection over FIX and copies them onto a
 * FixConnector when applied. The constructor seeds defaults, the properties are plain wrappers
 * around backing fields, and the Display attributes group and order them for an editor.
 * OnApplySettings is the only place the values reach the connector. Apart from the login, which
 * also names the settings, no property has side effects.
 */
using OBVENO.DataFeedsCore;

using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Core;
using BRARIVIA.Localization;

using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Security;

using Utils.Common;
using Utils.Common.Localization;
using Utils.Common.Network;

namespace BRARIVIA.Fix
{
    [DisplayName("Quik")]
    [Logo("QuikLogo.png")]
    [Category("Russian market")]
    [HelpLink("https://support.tradinghelp.example/knowledge-bases/2/articles/437-podklyuchenie-k-quik")]
    public class QuikFixConnectorSettings : BaseConnectorSettings<FixConnector>, ILoginPasswordConnectorSettings
    {
        #region Fields

        private string _login;
        private EndPoint _terminalEndPoint;
        private SafeSpreadValueTypes _safeSpreadForStopOrderType;
        private int _safeSpreadForStopOrder;
        private SecureString _password;
        private string _quikPath;
        private TPlusLimits _tPlusLimit;
        private FuturesAveragePriceTypes _futuresAveragePriceType;
        private FuturesOpenedPnlTypes _futuresOpenedPnlType;
        private bool _useAtomicReregister;
        private bool _searchAllSecurities;

        #endregion

        #region Constructors

        /// <summary>
        /// Default endpoint is local port 34130, with a safe spread of 10 and TPlusLimit Limit0.
        /// Login, password and path are left unset, and the spread type keeps its zero value,
        /// Percents.
        /// </summary>
        public QuikFixConnectorSettings()
        {
            EndPoint = "127.0.0.1:34130".ToEndPoint();
            SafeSpreadForStopOrder = 10;
            TPlusLimit = TPlusLimits.Limit0;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Advertises market data, cancelling and repricing; other connector features are not
        /// offered for Quik.
        /// </summary>
        public override ConnectorFeatures Features => ConnectorFeatures.MarketData | ConnectorFeatures.Canceling | ConnectorFeatures.Repricing;

        [Display(ResourceType = typeof(Strings), Name = "Endpoint", GroupName = "CommonSettings", Order = 10)]
        [Required(ErrorMessage = "Not specified.")]
        public EndPoint EndPoint
        {
            get { return _terminalEndPoint; }
            set { _terminalEndPoint = value; }
        }

        [Display(ResourceType = typeof(Strings), Name = "StopOrderSafeSpreadType", GroupName = "CommonSettings", Order = 19)]
        public SafeSpreadValueTypes SafeSpreadForStopOrderType
        {
            get { return _safeSpreadForStopOrderType; }
            set { _safeSpreadForStopOrderType = value; }
        }

        /// <summary>
        /// The number's unit comes from SafeSpreadForStopOrderType. With the defaults, the 10 is
        /// read as percents, and with Ticks it would be read as 10 ticks.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "StopOrderSafeSpread", GroupName = "CommonSettings", Description = "StopOrderSafeSpreadDescription", Order = 20)]
        public int SafeSpreadForStopOrder
        {
            get { return _safeSpreadForStopOrder; }
            set { _safeSpreadForStopOrder = value; }
        }

        [Display(ResourceType = typeof(Strings), Name = "Login", GroupName = "TerminalSettings", Order = 30)]
        public string Login
        {
            get { return _login; }
            // Setting the login also renames the settings through the base Name property, so the
            // displayed name follows the login.
            set
            {
                _login = value;
                Name = value;
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Password", GroupName = "TerminalSettings", Order = 40)]
        public SecureString Password
        {
            get { return _password; }
            set { _password = value; }
        }

        [Display(ResourceType = typeof(Strings), Name = "QuikPath", GroupName = "TerminalSettings", Order = 50)]
        [SelectFileEditor(Environment.SpecialFolder.MyComputer, Filter = "Quik (info.exe)|*.exe", Multiselect = false, IsTextEditable = true, SelectFileType = SelectFileTypes.File)]
        public string QuikPath
        {
            get { return _quikPath; }
            set { _quikPath = value; }
        }

        [Display(ResourceType = typeof(Strings), Name = "PortfolioLimitType", GroupName = "StockTrading", Order = 100)]
        public TPlusLimits TPlusLimit
        {
            get { return _tPlusLimit; }
            set { _tPlusLimit = value; }
        }

        [Display(ResourceType = typeof(Strings), Name = "FuturesAveragePriceType", GroupName = "FuturesTrading", Order = 200)]
        public FuturesAveragePriceTypes FuturesAveragePriceType
        {
            get { return _futuresAveragePriceType; }
            set { _futuresAveragePriceType = value; }
        }

        [Display(ResourceType = typeof(Strings), Name = "FuturesOpenedPnlType", GroupName = "FuturesTrading", Order = 210)]
        public FuturesOpenedPnlTypes FuturesOpenedPnlType
        {
            get { return _futuresOpenedPnlType; }
            set { _futuresOpenedPnlType = value; }
        }

        [Display(ResourceType = typeof(Strings), Name = "QuikAtomicReregister", GroupName = "FuturesTrading", Order = 220)]
        public bool UseAtomicReregister
        {
            get { return _useAtomicReregister; }
            set { _useAtomicReregister = value; }
        }

        /// <summary>
        /// Browsable(false) hides this flag from the property editor, so it is only set from code,
        /// yet it is still handed to the connector.
        /// </summary>
        [Browsable(false)]
        public bool SearchAllSecurities
        {
            get { return _searchAllSecurities; }
            set { _searchAllSecurities = value; }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Fixes the connection type to Quik and splits the single endpoint into the separate
        /// address and port the connector expects. Password is turned into a plain string once, and
        /// both sessions reuse it.
        /// </summary>
        protected override void OnApplySettings(FixConnector connector)
        {
            connector.LoggerName = "FIX";
            connector.ConnecionType = FixConnecionType.Quik;
            connector.Address = EndPoint.GetAddress();
            connector.Port = EndPoint.GetPort();
            connector.QuikLogin = Login;
            connector.QuikPassword = Password.ToSimpleString();
            // The terminal's login is also the FIX session's (its SenderCompID) and password.
            connector.Login = Login;
            // Reads the already converted QuikPassword, so this line must stay after the
            // conversion above.
            connector.Password = connector.QuikPassword;
            connector.QuikPath = QuikPath;
            connector.TPlusLimit = TPlusLimit;
            // IsMarketDataEnabled is inherited from the base settings and is not one of this
            // class's own properties.
            connector.MarketDataStreamEnabled = IsMarketDataEnabled;
            connector.QuikSafeSpreadForStopOrderType = SafeSpreadForStopOrderType;
            connector.QuikSafeSpreadForStopOrder = SafeSpreadForStopOrder;
            connector.QuikFuturesAveragePriceType = FuturesAveragePriceType;
            connector.QuikFuturesOpenedPnlType = FuturesOpenedPnlType;
            connector.QuikUseAtomicReregister = UseAtomicReregister;
            connector.QuikSearchAllSecurities = SearchAllSecurities;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Shown as "Quik, login, endpoint"; with no login set, the middle part is empty.
        /// </summary>
        public override string ToString()
        {
            return $"Quik, {Login}, {EndPoint}";
        }

        #endregion
    }
}
