/*
 * Holds the user-editable options for a Binance connector and copies them onto a BinanceConnector
 * when settings are applied. Display attributes place the visible options in the Common, Spot,
 * MarginColumn and Futures groups. Endpoint addresses are hidden with Browsable(false) but can
 * still be set. OnApplySettings picks live or testnet endpoints for each market from the testnet
 * toggles and gives the same key and secret to the spot, margin and futures API settings. Margin
 * reuses the spot endpoints and the spot testnet flag. IsDemo reports test mode, and
 * CheckSupported refuses platforms where .NET websockets are reported as unsupported.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using BRARIVIA.Binance.Common;
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.SystemInformation;

namespace BRARIVIA.Binance
{
    /// <summary>
    /// Deriving from BaseConnectorSettings bound to BinanceConnector is what lets OnApplySettings
    /// receive that concrete connector type.
    /// </summary>
    [DisplayName("Binance")]
    [Category("Crypto")]
    [HelpLink("https://support.example/knowledge-bases/2/articles/18043-podklyuchenie-binance")]
    public class BinanceConnectorSettings : BaseConnectorSettings<BinanceConnector>
    {
        #region Fields

        /// <summary>
        /// Only spot is on by default, so new settings trade spot on live endpoints until margin or
        /// futures is enabled.
        /// </summary>
        private bool _useSpot = true;
        /// <summary>
        /// The account labels are copied as-is into each API settings' Account.
        /// </summary>
        private string _spotAccount = "Spot Account";

        private string _marginAccount = "Margin Account";
        private bool _useMargin;
        /// <summary>
        /// Left unset, this holds the enum's default (zero) value.
        /// </summary>
        private MarginTradingModes _marginMode;
        private bool _useIsolatedMargin;

        private bool _useFutures;
        private string _futuresAccount = "Futures Account";

        /// <summary>
        /// These defaults go to the connector unchanged; unlike LeverageLimit, no range is enforced
        /// on them here.
        /// </summary>
        private int _marketDataBatchSize = 100;
        private MarketDepthLimits _marketDepthLimit = MarketDepthLimits.Limit100;
        private int _safeSpreadForStopLimit = 10;

        /// <summary>
        /// In every endpoint set the combined address is the base websocket address plus "/stream",
        /// so keep the pair consistent when changing either.
        /// </summary>
        private string _spotBaseRestAddress = "https://api.binance.com";
        private string _spotBaseWebsocketAddress = "wss://stream.binance.com:9443";
        private string _spotCombinedWebsocketAddress = "wss://stream.binance.com:9443/stream";

        private string _futuresBaseRestAddress = "https://fapi.binance.com";
        private string _futuresBaseWebsocketAddress = "wss://fstream.binance.com";
        private string _futuresCombinedWebsocketAddress = "wss://fstream.binance.com/stream";

        /// <summary>
        /// The spot testnet uses one host for both REST and websockets.
        /// </summary>
        private string _spotTestNetBaseRestAddress = "https://testnet.binance.vision";
        private string _spotTestNetBaseWebsocketAddress = "wss://testnet.binance.vision";
        private string _spotTestNetCombinedWebsocketAddress = "wss://testnet.binance.vision/stream";
        /// <summary>
        /// This flag also switches the margin endpoints, since margin shares the spot addresses.
        /// </summary>
        private bool _useSpotTestNet;

        private string _futuresTestNetBaseRestAddress = "https://testnet.binancefuture.com";
        private string _futuresTestNetBaseWebsocketAddress = "wss://stream.binancefuture.com";
        private string _futuresTestNetCombinedWebsocketAddress = "wss://stream.binancefuture.com/stream";
        private bool _useFuturesTestNet;

        #endregion

        #region Properties

        /// <summary>
        /// Flags are OR-ed together, so the connector advertises market data, trading and position
        /// requests together.
        /// </summary>
        public override ConnectorFeatures Features => ConnectorFeatures.MarketData |
                                                      ConnectorFeatures.Trading |
                                                      ConnectorFeatures.RequestPositions;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when an enabled market is on its
        /// testnet. For example, UseSpot true with UseSpotTestNet false, and UseFuturesTestNet true
        /// with UseFutures false, gives false. UseMargin does not enter the expression.
        /// </summary>
        public override bool IsDemo => UseFuturesTestNet && UseFutures || UseSpotTestNet && UseSpot;

        /// <summary>
        /// Required makes validation reject empty settings. The SecureString is turned into a plain
        /// string in OnApplySettings and shared by all three API settings.
        /// </summary>
        [Display(Order = 1, GroupName = "Common", Name = "ApiKey",
            Description = "ApiKeyDescription", ResourceType = typeof(Strings))]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.NotSpecified))]
        public SecureString Key { get; set; }

        /// <summary>
        /// Same handling as Key: validated as required, then copied into every API settings as the
        /// secret.
        /// </summary>
        [Display(Order = 2, GroupName = "Common", Name = "PrivateKey",
            Description = "PrivateKeyDescription", ResourceType = typeof(Strings))]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.NotSpecified))]
        public SecureString Secret { get; set; }

        [Display(Order = 10, GroupName = "Spot", Name = "UseSpotAccount", ResourceType = typeof(Strings))]
        public bool UseSpot
        {
            get => _useSpot;
            set => _useSpot = value;
        }

        /// <summary>
        /// Drives the testnet choice for both the spot and margin API settings.
        /// </summary>
        [Display(Order = 15, GroupName = "Spot", Name = "UseTestnet", Description = "UseSpotTestnetBinanceDescription", ResourceType = typeof(Strings))]
        public bool UseSpotTestNet
        {
            get => _useSpotTestNet;
            set => _useSpotTestNet = value;
        }

        [Display(Order = 20, GroupName = "Spot", Name = nameof(SpotAccount), ResourceType = typeof(Strings))]
        public string SpotAccount
        {
            get => _spotAccount;
            set => _spotAccount = value;
        }

        [Display(Order = 30, GroupName = "MarginColumn", Name = "UseMarginAccount", ResourceType = typeof(Strings))]
        public bool UseMargin
        {
            get => _useMargin;
            set => _useMargin = value;
        }

        [Display(Order = 40, GroupName = "MarginColumn", Name = nameof(MarginAccount), ResourceType = typeof(Strings))]
        public string MarginAccount
        {
            get => _marginAccount;
            set => _marginAccount = value;
        }

        /// <summary>
        /// Applied to the connector itself rather than to MarginApiSettings.
        /// </summary>
        [Display(Order = 50, GroupName = "MarginColumn", Name = nameof(MarginMode), ResourceType = typeof(Strings))]
        public MarginTradingModes MarginMode
        {
            get => _marginMode;
            set => _marginMode = value;
        }

        [Display(Order = 60, GroupName = "MarginColumn", Name = nameof(UseIsolatedMargin), ResourceType = typeof(Strings))]
        public bool UseIsolatedMargin
        {
            get => _useIsolatedMargin;
            set => _useIsolatedMargin = value;
        }

        [Display(Order = 30, GroupName = "Futures", Name = "UseFuturesAccount", ResourceType = typeof(Strings))]
        public bool UseFutures
        {
            get => _useFutures;
            set => _useFutures = value;
        }

        [Display(Order = 35, GroupName = "Futures", Name = "UseTestnet", Description = "UseFuturesTestnetDescription",
            ResourceType = typeof(Strings))]
        public bool UseFuturesTestNet
        {
            get => _useFuturesTestNet;
            set => _useFuturesTestNet = value;
        }

        [Display(Order = 40, GroupName = "Futures", Name = nameof(FuturesAccount), ResourceType = typeof(Strings))]
        public string FuturesAccount
        {
            get => _futuresAccount;
            set => _futuresAccount = value;
        }

        /// <summary>
        /// Range limits validated input to 0 through 125. The default is 20, and the value is
        /// copied to connector.LeverageLimit.
        /// </summary>
        [Display(Order = 50, GroupName = "Futures", Name = nameof(LeverageLimit),
            Description = "LeverageLimitDescription", ResourceType = typeof(Strings))]
        [Range(0, 125)]
        public int LeverageLimit { get; set; } = 20;

        /// <summary>
        /// Reads and writes the base class Name, so editing the connection name renames the
        /// settings object.
        /// </summary>
        [Display(Order = 290, GroupName = "Common", Name = "ConnectionName",
            Description = "ConnectionNameDescription", ResourceType = typeof(Strings))]
        public string DisplayName
        {
            get => Name;
            set => Name = value;
        }

        [Display(Order = 300, GroupName = "Common", Name = nameof(MarketDataBatchSize), ResourceType = typeof(Strings))]
        public int MarketDataBatchSize
        {
            get => _marketDataBatchSize;
            set => _marketDataBatchSize = value;
        }

        [Display(Order = 310, GroupName = "Common", Name = "DomDepth", ResourceType = typeof(Strings))]
        public MarketDepthLimits MarketDepthLimit
        {
            get => _marketDepthLimit;
            set => _marketDepthLimit = value;
        }

        [Display(Order = 320, GroupName = "Common", Name = "SafeSpreadForStopOrder", ResourceType = typeof(Strings))]
        public int SafeSpreadForStopLimit
        {
            get => _safeSpreadForStopLimit;
            set => _safeSpreadForStopLimit = value;
        }

        /// <summary>
        /// Hidden from the property grid, but OnApplySettings uses it whenever UseSpotTestNet is
        /// false.
        /// </summary>
        [Browsable(false)]
        public string SpotBaseRestAddress
        {
            get => _spotBaseRestAddress;
            set => _spotBaseRestAddress = value;
        }

        [Browsable(false)]
        public string SpotBaseWebsocketAddress
        {
            get => _spotBaseWebsocketAddress;
            set => _spotBaseWebsocketAddress = value;
        }

        [Browsable(false)]
        public string SpotCombinedWebsocketAddress
        {
            get => _spotCombinedWebsocketAddress;
            set => _spotCombinedWebsocketAddress = value;
        }

        [Browsable(false)]
        public string FuturesBaseRestAddress
        {
            get => _futuresBaseRestAddress;
            set => _futuresBaseRestAddress = value;
        }

        [Browsable(false)]
        public string FuturesBaseWebsocketAddress
        {
            get => _futuresBaseWebsocketAddress;
            set => _futuresBaseWebsocketAddress = value;
        }

        [Browsable(false)]
        public string FuturesCombinedWebsocketAddress
        {
            get => _futuresCombinedWebsocketAddress;
            set => _futuresCombinedWebsocketAddress = value;
        }

        /// <summary>
        /// Used instead of SpotBaseRestAddress when UseSpotTestNet is true.
        /// </summary>
        [Browsable(false)]
        public string SpotTestNetBaseRestAddress
        {
            get => _spotTestNetBaseRestAddress;
            set => _spotTestNetBaseRestAddress = value;
        }

        [Browsable(false)]
        public string SpotTestNetBaseWebsocketAddress
        {
            get => _spotTestNetBaseWebsocketAddress;
            set => _spotTestNetBaseWebsocketAddress = value;
        }

        [Browsable(false)]
        public string SpotTestNetCombinedWebsocketAddress
        {
            get => _spotTestNetCombinedWebsocketAddress;
            set => _spotTestNetCombinedWebsocketAddress = value;
        }

        [Browsable(false)]
        public string FuturesTestNetBaseRestAddress
        {
            get => _futuresTestNetBaseRestAddress;
            set => _futuresTestNetBaseRestAddress = value;
        }

        [Browsable(false)]
        public string FuturesTestNetBaseWebsocketAddress
        {
            get => _futuresTestNetBaseWebsocketAddress;
            set => _futuresTestNetBaseWebsocketAddress = value;
        }

        [Browsable(false)]
        public string FuturesTestNetCombinedWebsocketAddress
        {
            get => _futuresTestNetCombinedWebsocketAddress;
            set => _futuresTestNetCombinedWebsocketAddress = value;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Fills spot, then margin, then futures API settings, then the values that apply to the
        /// whole connector. Each market gets enabled state, account, three endpoints, credentials
        /// and the testnet flag.
        /// </summary>
        protected override void OnApplySettings(BinanceConnector connector)
        {
            connector.SpotApiSettings.IsEnabled = UseSpot;
            connector.SpotApiSettings.Account = SpotAccount;
            // With UseSpotTestNet true, REST goes to the spot testnet address and both websocket
            // addresses switch the same way.
            connector.SpotApiSettings.BaseRestAddress = UseSpotTestNet ? SpotTestNetBaseRestAddress : SpotBaseRestAddress;
            connector.SpotApiSettings.BaseWebsocketAddress = UseSpotTestNet
                ? SpotTestNetBaseWebsocketAddress
                : SpotBaseWebsocketAddress;
            connector.SpotApiSettings.CombinedWebsocketAddress = UseSpotTestNet
                ? SpotTestNetCombinedWebsocketAddress
                : SpotCombinedWebsocketAddress;

            // ToSimpleString runs once per market, so the key and secret are converted three times
            // per apply.
            connector.SpotApiSettings.Key = Key.ToSimpleString();
            connector.SpotApiSettings.Secret = Secret.ToSimpleString();
            connector.SpotApiSettings.IsTestnet = UseSpotTestNet;

            connector.MarginApiSettings.IsEnabled = UseMargin;
            connector.MarginApiSettings.Account = MarginAccount;
            // Margin takes the spot endpoints and follows UseSpotTestNet; it has no testnet toggle
            // of its own.
            connector.MarginApiSettings.BaseRestAddress = UseSpotTestNet ? SpotTestNetBaseRestAddress : SpotBaseRestAddress;
            connector.MarginApiSettings.BaseWebsocketAddress = UseSpotTestNet
                ? SpotTestNetBaseWebsocketAddress
                : SpotBaseWebsocketAddress;
            connector.MarginApiSettings.CombinedWebsocketAddress = UseSpotTestNet
                ? SpotTestNetCombinedWebsocketAddress
                : SpotCombinedWebsocketAddress;

            connector.MarginApiSettings.Key = Key.ToSimpleString();
            connector.MarginApiSettings.Secret = Secret.ToSimpleString();
            // Keeps margin's testnet flag in line with the spot endpoints chosen above.
            connector.MarginApiSettings.IsTestnet = UseSpotTestNet;

            // Margin mode and the isolated-margin choice are set on the connector, not on
            // MarginApiSettings.
            connector.MarginMode = MarginMode;
            connector.UseIsolatedMargin = UseIsolatedMargin;

            connector.FuturesApiSettings.IsEnabled = UseFutures;
            connector.FuturesApiSettings.Account = FuturesAccount;
            // Futures chooses its endpoints from its own UseFuturesTestNet flag, independent of
            // spot.
            connector.FuturesApiSettings.BaseRestAddress = UseFuturesTestNet
                ? FuturesTestNetBaseRestAddress
                : FuturesBaseRestAddress;
            connector.FuturesApiSettings.BaseWebsocketAddress = UseFuturesTestNet
                ? FuturesTestNetBaseWebsocketAddress
                : FuturesBaseWebsocketAddress;
            connector.FuturesApiSettings.CombinedWebsocketAddress = UseFuturesTestNet
                ? FuturesTestNetCombinedWebsocketAddress
                : FuturesCombinedWebsocketAddress;

            connector.FuturesApiSettings.Key = Key.ToSimpleString();
            connector.FuturesApiSettings.Secret = Secret.ToSimpleString();
            connector.FuturesApiSettings.IsTestnet = UseFuturesTestNet;

            // Shared values that apply across all markets are copied unchanged.
            connector.MarketDataBatchSize = MarketDataBatchSize;
            connector.MarketDepthLimit = MarketDepthLimit;
            connector.SafeSpreadForStopLimit = SafeSpreadForStopLimit;

            connector.LeverageLimit = LeverageLimit;
        }

        /// <summary>
        /// Returns true with a null message when websockets are supported. Otherwise it returns
        /// false with the localized OsNotSupported text.
        /// </summary>
        public override bool CheckSupported(out string errorMessage)
        {
            // The out parameter must be assigned on every path, including the early return.
            errorMessage = null;

            if (EnvironmentHelper.IsDotNetWebsocketsSupported())
                return true;

            errorMessage = Strings.OsNotSupported;
            return false;
        }

        #endregion
    }
}
