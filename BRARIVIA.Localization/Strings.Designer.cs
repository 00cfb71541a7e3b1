namespace BRARIVIA.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written from Strings.resx in the manner of the StronglyTypedResourceBuilder (public class):
    // one property for each name in the .resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BRARIVIA.Localization.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main.
        /// </summary>
        public static string _Main {
            get {
                return ResourceManager.GetString("_Main");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trading.
        /// </summary>
        public static string _Trading {
            get {
                return ResourceManager.GetString("_Trading");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to About propgram.
        /// </summary>
        public static string AboutPropgram {
            get {
                return ResourceManager.GetString("AboutPropgram");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Above askand below bid.
        /// </summary>
        public static string AboveAskandBelowBid {
            get {
                return ResourceManager.GetString("AboveAskandBelowBid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Above asks.
        /// </summary>
        public static string AboveAsks {
            get {
                return ResourceManager.GetString("AboveAsks");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account.
        /// </summary>
        public static string Account {
            get {
                return ResourceManager.GetString("Account");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account connected sound.
        /// </summary>
        public static string AccountConnectedSound {
            get {
                return ResourceManager.GetString("AccountConnectedSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account disconnected sound.
        /// </summary>
        public static string AccountDisconnectedSound {
            get {
                return ResourceManager.GetString("AccountDisconnectedSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account expired message.
        /// </summary>
        public static string AccountExpiredMessage {
            get {
                return ResourceManager.GetString("AccountExpiredMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account size.
        /// </summary>
        public static string AccountSize {
            get {
                return ResourceManager.GetString("AccountSize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Accumulated.
        /// </summary>
        public static string Accumulated {
            get {
                return ResourceManager.GetString("Accumulated");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Active orders border.
        /// </summary>
        public static string ActiveOrdersBorder {
            get {
                return ResourceManager.GetString("ActiveOrdersBorder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add angle.
        /// </summary>
        public static string AddAngle {
            get {
                return ResourceManager.GetString("AddAngle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add button.
        /// </summary>
        public static string AddButton {
            get {
                return ResourceManager.GetString("AddButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add connector title.
        /// </summary>
        public static string AddConnectorTitle {
            get {
                return ResourceManager.GetString("AddConnectorTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add drawing long position.
        /// </summary>
        public static string AddDrawingLongPosition {
            get {
                return ResourceManager.GetString("AddDrawingLongPosition");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add drawing short position.
        /// </summary>
        public static string AddDrawingShortPosition {
            get {
                return ResourceManager.GetString("AddDrawingShortPosition");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Added any instruments to watchlist by limit.
        /// </summary>
        public static string AddedAnyInstrumentsToWatchlistByLimit {
            get {
                return ResourceManager.GetString("AddedAnyInstrumentsToWatchlistByLimit");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Added trades count message.
        /// </summary>
        public static string AddedTradesCountMessage {
            get {
                return ResourceManager.GetString("AddedTradesCountMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add favorite snapshot question.
        /// </summary>
        public static string AddFavoriteSnapshotQuestion {
            get {
                return ResourceManager.GetString("AddFavoriteSnapshotQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add favorite template question.
        /// </summary>
        public static string AddFavoriteTemplateQuestion {
            get {
                return ResourceManager.GetString("AddFavoriteTemplateQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add fibo fans.
        /// </summary>
        public static string AddFiboFans {
            get {
                return ResourceManager.GetString("AddFiboFans");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Adding favorite shapshot.
        /// </summary>
        public static string AddingFavoriteShapshot {
            get {
                return ResourceManager.GetString("AddingFavoriteShapshot");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Adding favorite template.
        /// </summary>
        public static string AddingFavoriteTemplate {
            get {
                return ResourceManager.GetString("AddingFavoriteTemplate");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Additional delta filter 11.
        /// </summary>
        public static string AdditionalDeltaFilter11 {
            get {
                return ResourceManager.GetString("AdditionalDeltaFilter11");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Additional filters 2.
        /// </summary>
        public static string AdditionalFilters2 {
            get {
                return ResourceManager.GetString("AdditionalFilters2");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add new layout title.
        /// </summary>
        public static string AddNewLayoutTitle {
            get {
                return ResourceManager.GetString("AddNewLayoutTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add new panel parameter template.
        /// </summary>
        public static string AddNewPanelParameterTemplate {
            get {
                return ResourceManager.GetString("AddNewPanelParameterTemplate");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add news feed.
        /// </summary>
        public static string AddNewsFeed {
            get {
                return ResourceManager.GetString("AddNewsFeed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add new workspace title.
        /// </summary>
        public static string AddNewWorkspaceTitle {
            get {
                return ResourceManager.GetString("AddNewWorkspaceTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add portfolio group title.
        /// </summary>
        public static string AddPortfolioGroupTitle {
            get {
                return ResourceManager.GetString("AddPortfolioGroupTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Address.
        /// </summary>
        public static string Address {
            get {
                return ResourceManager.GetString("Address");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add server title.
        /// </summary>
        public static string AddServerTitle {
            get {
                return ResourceManager.GetString("AddServerTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add strategy title.
        /// </summary>
        public static string AddStrategyTitle {
            get {
                return ResourceManager.GetString("AddStrategyTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Adjust margin.
        /// </summary>
        public static string AdjustMargin {
            get {
                return ResourceManager.GetString("AdjustMargin");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Advanced.
        /// </summary>
        public static string Advanced {
            get {
                return ResourceManager.GetString("Advanced");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alert file.
        /// </summary>
        public static string AlertFile {
            get {
                return ResourceManager.GetString("AlertFile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alert filter.
        /// </summary>
        public static string AlertFilter {
            get {
                return ResourceManager.GetString("AlertFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alert notifier error.
        /// </summary>
        public static string AlertNotifierError {
            get {
                return ResourceManager.GetString("AlertNotifierError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alert notifiers settings has validation error.
        /// </summary>
        public static string AlertNotifiersSettingsHasValidationError {
            get {
                return ResourceManager.GetString("AlertNotifiersSettingsHasValidationError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alert notifiers settings title.
        /// </summary>
        public static string AlertNotifiersSettingsTitle {
            get {
                return ResourceManager.GetString("AlertNotifiersSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alert notifier was disabled because of errors.
        /// </summary>
        public static string AlertNotifierWasDisabledBecauseOfErrors {
            get {
                return ResourceManager.GetString("AlertNotifierWasDisabledBecauseOfErrors");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alerts.
        /// </summary>
        public static string Alerts {
            get {
                return ResourceManager.GetString("Alerts");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alerts 4.
        /// </summary>
        public static string Alerts4 {
            get {
                return ResourceManager.GetString("Alerts4");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alerts title.
        /// </summary>
        public static string AlertsTitle {
            get {
                return ResourceManager.GetString("AlertsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Align to session.
        /// </summary>
        public static string AlignToSession {
            get {
                return ResourceManager.GetString("AlignToSession");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Align to session description.
        /// </summary>
        public static string AlignToSessionDescription {
            get {
                return ResourceManager.GetString("AlignToSessionDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All periodtxt.
        /// </summary>
        public static string AllPeriodtxt {
            get {
                return ResourceManager.GetString("AllPeriodtxt");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All price panel title.
        /// </summary>
        public static string AllPricePanelTitle {
            get {
                return ResourceManager.GetString("AllPricePanelTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All prices menu.
        /// </summary>
        public static string AllPricesMenu {
            get {
                return ResourceManager.GetString("AllPricesMenu");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All prices menu description.
        /// </summary>
        public static string AllPricesMenuDescription {
            get {
                return ResourceManager.GetString("AllPricesMenuDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All price title.
        /// </summary>
        public static string AllPriceTitle {
            get {
                return ResourceManager.GetString("AllPriceTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All securities must be the same in depth manager.
        /// </summary>
        public static string AllSecuritiesMustBeTheSameInDepthManager {
            get {
                return ResourceManager.GetString("AllSecuritiesMustBeTheSameInDepthManager");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alpha message.
        /// </summary>
        public static string AlphaMessage {
            get {
                return ResourceManager.GetString("AlphaMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alpha message ending.
        /// </summary>
        public static string AlphaMessageEnding {
            get {
                return ResourceManager.GetString("AlphaMessageEnding");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alter button.
        /// </summary>
        public static string AlterButton {
            get {
                return ResourceManager.GetString("AlterButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alternative background color.
        /// </summary>
        public static string AlternativeBackGroundColor {
            get {
                return ResourceManager.GetString("AlternativeBackgroundColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alternative background color.
        /// </summary>
        public static string AlternativeBackgroundColor {
            get {
                return ResourceManager.GetString("AlternativeBackgroundColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Amount.
        /// </summary>
        public static string Amount {
            get {
                return ResourceManager.GetString("Amount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Analytical columns group.
        /// </summary>
        public static string AnalyticalColumnsGroup {
            get {
                return ResourceManager.GetString("AnalyticalColumnsGroup");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Anchorline.
        /// </summary>
        public static string Anchorline {
            get {
                return ResourceManager.GetString("Anchorline");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Animation speed.
        /// </summary>
        public static string AnimationSpeed {
            get {
                return ResourceManager.GetString("AnimationSpeed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Any.
        /// </summary>
        public static string Any {
            get {
                return ResourceManager.GetString("Any");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Any orders color.
        /// </summary>
        public static string AnyOrdersColor {
            get {
                return ResourceManager.GetString("AnyOrdersColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Api key.
        /// </summary>
        public static string ApiKey {
            get {
                return ResourceManager.GetString("ApiKey");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Api key description.
        /// </summary>
        public static string ApiKeyDescription {
            get {
                return ResourceManager.GetString("ApiKeyDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Api key must be specified.
        /// </summary>
        public static string ApiKeyMustBeSpecified {
            get {
                return ResourceManager.GetString("ApiKeyMustBeSpecified");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Api key prompt.
        /// </summary>
        public static string ApiKeyPrompt {
            get {
                return ResourceManager.GetString("ApiKeyPrompt");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Api secret key must be specified.
        /// </summary>
        public static string ApiSecretKeyMustBeSpecified {
            get {
                return ResourceManager.GetString("ApiSecretKeyMustBeSpecified");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App already started.
        /// </summary>
        public static string AppAlreadyStarted {
            get {
                return ResourceManager.GetString("AppAlreadyStarted");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Application name.
        /// </summary>
        public static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Apply.
        /// </summary>
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Apply command.
        /// </summary>
        public static string ApplyCommand {
            get {
                return ResourceManager.GetString("ApplyCommand");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App rate dialog caption.
        /// </summary>
        public static string AppRateDialogCaption {
            get {
                return ResourceManager.GetString("AppRateDialogCaption");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Approximation alert.
        /// </summary>
        public static string ApproximationAlert {
            get {
                return ResourceManager.GetString("ApproximationAlert");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Approximation filter.
        /// </summary>
        public static string ApproximationFilter {
            get {
                return ResourceManager.GetString("ApproximationFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Aproximation alert.
        /// </summary>
        public static string AproximationAlert {
            get {
                return ResourceManager.GetString("AproximationAlert");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Area.
        /// </summary>
        public static string Area {
            get {
                return ResourceManager.GetString("Area");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Area color.
        /// </summary>
        public static string AreaColor {
            get {
                return ResourceManager.GetString("AreaColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Area transparency.
        /// </summary>
        public static string AreaTransparency {
            get {
                return ResourceManager.GetString("AreaTransparency");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Areyousure.
        /// </summary>
        public static string Areyousure {
            get {
                return ResourceManager.GetString("Areyousure");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ask.
        /// </summary>
        public static string Ask {
            get {
                return ResourceManager.GetString("Ask");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ask changes.
        /// </summary>
        public static string AskChanges {
            get {
                return ResourceManager.GetString("AskChanges");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ask color.
        /// </summary>
        public static string AskColor {
            get {
                return ResourceManager.GetString("AskColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ask rows.
        /// </summary>
        public static string AskRows {
            get {
                return ResourceManager.GetString("AskRows");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Asks.
        /// </summary>
        public static string Asks {
            get {
                return ResourceManager.GetString("Asks");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Asks back ground.
        /// </summary>
        public static string AsksBackGround {
            get {
                return ResourceManager.GetString("AsksBackGround");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Asks color.
        /// </summary>
        public static string AsksColor {
            get {
                return ResourceManager.GetString("AsksColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to As ray.
        /// </summary>
        public static string AsRay {
            get {
                return ResourceManager.GetString("AsRay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to At high.
        /// </summary>
        public static string AtHigh {
            get {
                return ResourceManager.GetString("AtHigh");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to At high or low.
        /// </summary>
        public static string AtHighOrLow {
            get {
                return ResourceManager.GetString("AtHighOrLow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to At low.
        /// </summary>
        public static string AtLow {
            get {
                return ResourceManager.GetString("AtLow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ATM strategies.
        /// </summary>
        public static string ATMStrategies {
            get {
                return ResourceManager.GetString("ATMStrategies");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to At start.
        /// </summary>
        public static string AtStart {
            get {
                return ResourceManager.GetString("AtStart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Authorization window title.
        /// </summary>
        public static string AuthorizationWindowTitle {
            get {
                return ResourceManager.GetString("AuthorizationWindowTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auth server.
        /// </summary>
        public static string AuthServer {
            get {
                return ResourceManager.GetString("AuthServer");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auth token.
        /// </summary>
        public static string AuthToken {
            get {
                return ResourceManager.GetString("AuthToken");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto.
        /// </summary>
        public static string Auto {
            get {
                return ResourceManager.GetString("Auto");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto center.
        /// </summary>
        public static string AutoCenter {
            get {
                return ResourceManager.GetString("AutoCenter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto center interval.
        /// </summary>
        public static string AutoCenterInterval {
            get {
                return ResourceManager.GetString("AutoCenterInterval");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto center speed.
        /// </summary>
        public static string AutoCenterSpeed {
            get {
                return ResourceManager.GetString("AutoCenterSpeed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto filter.
        /// </summary>
        public static string AutoFilter {
            get {
                return ResourceManager.GetString("AutoFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto filter period.
        /// </summary>
        public static string AutoFilterPeriod {
            get {
                return ResourceManager.GetString("AutoFilterPeriod");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto font size.
        /// </summary>
        public static string AutoFontSize {
            get {
                return ResourceManager.GetString("AutoFontSize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto proportion.
        /// </summary>
        public static string AutoProportion {
            get {
                return ResourceManager.GetString("AutoProportion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto transform candles to clusters.
        /// </summary>
        public static string AutoTransformCandlesToClusters {
            get {
                return ResourceManager.GetString("AutoTransformCandlesToClusters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto transform horizontal lines.
        /// </summary>
        public static string AutoTransformHorizontalLines {
            get {
                return ResourceManager.GetString("AutoTransformHorizontalLines");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto transform vertical lines.
        /// </summary>
        public static string AutoTransformVerticalLines {
            get {
                return ResourceManager.GetString("AutoTransformVerticalLines");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Available new version message.
        /// </summary>
        public static string AvailableNewVersionMessage {
            get {
                return ResourceManager.GetString("AvailableNewVersionMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Avaliable new version title.
        /// </summary>
        public static string AvaliableNewVersionTitle {
            get {
                return ResourceManager.GetString("AvaliableNewVersionTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Average price.
        /// </summary>
        public static string AveragePrice {
            get {
                return ResourceManager.GetString("AveragePrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Average price calculated by part trades.
        /// </summary>
        public static string AveragePriceCalculatedByPartTrades {
            get {
                return ResourceManager.GetString("AveragePriceCalculatedByPartTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Average price cannot be calculated by trades.
        /// </summary>
        public static string AveragePriceCannotBeCalculatedByTrades {
            get {
                return ResourceManager.GetString("AveragePriceCannotBeCalculatedByTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Avgprice color.
        /// </summary>
        public static string AvgpriceColor {
            get {
                return ResourceManager.GetString("AvgpriceColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Avg volume.
        /// </summary>
        public static string AvgVolume {
            get {
                return ResourceManager.GetString("AvgVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Axis.
        /// </summary>
        public static string Axis {
            get {
                return ResourceManager.GetString("Axis");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Axis color.
        /// </summary>
        public static string AxisColor {
            get {
                return ResourceManager.GetString("AxisColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Axis text color.
        /// </summary>
        public static string AxisTextColor {
            get {
                return ResourceManager.GetString("AxisTextColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Back ground.
        /// </summary>
        public static string BackGround {
            get {
                return ResourceManager.GetString("BackGround");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Backgroundofclusters.
        /// </summary>
        public static string Backgroundofclusters {
            get {
                return ResourceManager.GetString("Backgroundofclusters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Band.
        /// </summary>
        public static string Band {
            get {
                return ResourceManager.GetString("Band");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bar.
        /// </summary>
        public static string Bar {
            get {
                return ResourceManager.GetString("Bar");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bars.
        /// </summary>
        public static string Bars {
            get {
                return ResourceManager.GetString("Bars");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bars parameters.
        /// </summary>
        public static string BarsParameters {
            get {
                return ResourceManager.GetString("BarsParameters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bars range.
        /// </summary>
        public static string BarsRange {
            get {
                return ResourceManager.GetString("BarsRange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Barswidth.
        /// </summary>
        public static string Barswidth {
            get {
                return ResourceManager.GetString("Barswidth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bearich.
        /// </summary>
        public static string Bearich {
            get {
                return ResourceManager.GetString("Bearich");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Before replay start must be select instruments message.
        /// </summary>
        public static string BeforeReplayStartMustBeSelectInstrumentsMessage {
            get {
                return ResourceManager.GetString("BeforeReplayStartMustBeSelectInstrumentsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Below bids.
        /// </summary>
        public static string BelowBids {
            get {
                return ResourceManager.GetString("BelowBids");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Below chart.
        /// </summary>
        public static string BelowChart {
            get {
                return ResourceManager.GetString("BelowChart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Best ask.
        /// </summary>
        public static string BestAsk {
            get {
                return ResourceManager.GetString("BestAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Best ask back ground.
        /// </summary>
        public static string BestAskBackGround {
            get {
                return ResourceManager.GetString("BestAskBackGround");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Best bid.
        /// </summary>
        public static string BestBid {
            get {
                return ResourceManager.GetString("BestBid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Best bid ask.
        /// </summary>
        public static string BestBidAsk {
            get {
                return ResourceManager.GetString("BestBidAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Best bid back ground.
        /// </summary>
        public static string BestBidBackGround {
            get {
                return ResourceManager.GetString("BestBidBackGround");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Best price.
        /// </summary>
        public static string BestPrice {
            get {
                return ResourceManager.GetString("BestPrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Beta message.
        /// </summary>
        public static string BetaMessage {
            get {
                return ResourceManager.GetString("BetaMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Beta message ending.
        /// </summary>
        public static string BetaMessageEnding {
            get {
                return ResourceManager.GetString("BetaMessageEnding");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Between.
        /// </summary>
        public static string Between {
            get {
                return ResourceManager.GetString("Between");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Between color.
        /// </summary>
        public static string BetweenColor {
            get {
                return ResourceManager.GetString("BetweenColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Between color.
        /// </summary>
        public static string Betweencolor {
            get {
                return ResourceManager.GetString("BetweenColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Betweens.
        /// </summary>
        public static string Betweens {
            get {
                return ResourceManager.GetString("Betweens");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid.
        /// </summary>
        public static string Bid {
            get {
                return ResourceManager.GetString("Bid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid and ask.
        /// </summary>
        public static string BidAndAsk {
            get {
                return ResourceManager.GetString("BidAndAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask.
        /// </summary>
        public static string BidAsk {
            get {
                return ResourceManager.GetString("BidAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask centered.
        /// </summary>
        public static string BidAskCentered {
            get {
                return ResourceManager.GetString("BidAskCentered");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask histogram.
        /// </summary>
        public static string BidAskHistogram {
            get {
                return ResourceManager.GetString("BidAskHistogram");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask imbalance.
        /// </summary>
        public static string BidAskImbalance {
            get {
                return ResourceManager.GetString("BidAskImbalance");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask imbalance bold font.
        /// </summary>
        public static string BidAskImbalanceBoldFont {
            get {
                return ResourceManager.GetString("BidAskImbalanceBoldFont");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask imbalance description.
        /// </summary>
        public static string BidAskImbalanceDescription {
            get {
                return ResourceManager.GetString("BidAskImbalanceDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask imbalancesettings.
        /// </summary>
        public static string BidAskImbalancesettings {
            get {
                return ResourceManager.GetString("BidAskImbalancesettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask ladder.
        /// </summary>
        public static string BidAskLadder {
            get {
                return ResourceManager.GetString("BidAskLadder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask tape.
        /// </summary>
        public static string BidAskTape {
            get {
                return ResourceManager.GetString("BidAskTape");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask tape format.
        /// </summary>
        public static string BidAskTapeFormat {
            get {
                return ResourceManager.GetString("BidAskTapeFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask tape menu description.
        /// </summary>
        public static string BidAskTapeMenuDescription {
            get {
                return ResourceManager.GetString("BidAskTapeMenuDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid ask tape settings.
        /// </summary>
        public static string BidAskTapeSettings {
            get {
                return ResourceManager.GetString("BidAskTapeSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid changes.
        /// </summary>
        public static string BidChanges {
            get {
                return ResourceManager.GetString("BidChanges");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid color.
        /// </summary>
        public static string BidColor {
            get {
                return ResourceManager.GetString("BidColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid or ask.
        /// </summary>
        public static string BidOrAsk {
            get {
                return ResourceManager.GetString("BidOrAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bid rows.
        /// </summary>
        public static string BidRows {
            get {
                return ResourceManager.GetString("BidRows");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bids.
        /// </summary>
        public static string Bids {
            get {
                return ResourceManager.GetString("Bids");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bids back ground.
        /// </summary>
        public static string BidsBackGround {
            get {
                return ResourceManager.GetString("BidsBackGround");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bids color.
        /// </summary>
        public static string BidsColor {
            get {
                return ResourceManager.GetString("BidsColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bidx ask.
        /// </summary>
        public static string BidxAsk {
            get {
                return ResourceManager.GetString("BidxAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Big trades.
        /// </summary>
        public static string BigTrades {
            get {
                return ResourceManager.GetString("BigTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Big trades description.
        /// </summary>
        public static string BigTradesDescription {
            get {
                return ResourceManager.GetString("BigTradesDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bitget post only description.
        /// </summary>
        public static string BitgetPostOnlyDescription {
            get {
                return ResourceManager.GetString("BitgetPostOnlyDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Black friday url.
        /// </summary>
        public static string BlackFridayUrl {
            get {
                return ResourceManager.GetString("BlackFridayUrl");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Blocks.
        /// </summary>
        public static string Blocks {
            get {
                return ResourceManager.GetString("Blocks");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Body.
        /// </summary>
        public static string Body {
            get {
                return ResourceManager.GetString("Body");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bold text.
        /// </summary>
        public static string BoldText {
            get {
                return ResourceManager.GetString("BoldText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Border.
        /// </summary>
        public static string Border {
            get {
                return ResourceManager.GetString("Border");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Border color.
        /// </summary>
        public static string BorderColor {
            get {
                return ResourceManager.GetString("BorderColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bordercolorbydirection.
        /// </summary>
        public static string Bordercolorbydirection {
            get {
                return ResourceManager.GetString("Bordercolorbydirection");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Border type.
        /// </summary>
        public static string BorderType {
            get {
                return ResourceManager.GetString("BorderType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Border width.
        /// </summary>
        public static string BorderWidth {
            get {
                return ResourceManager.GetString("BorderWidth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Both.
        /// </summary>
        public static string Both {
            get {
                return ResourceManager.GetString("Both");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Both limits.
        /// </summary>
        public static string BothLimits {
            get {
                return ResourceManager.GetString("BothLimits");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bottom center.
        /// </summary>
        public static string BottomCenter {
            get {
                return ResourceManager.GetString("BottomCenter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bottom left.
        /// </summary>
        public static string BottomLeft {
            get {
                return ResourceManager.GetString("BottomLeft");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bottom right.
        /// </summary>
        public static string BottomRight {
            get {
                return ResourceManager.GetString("BottomRight");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Break dn color.
        /// </summary>
        public static string BreakDnColor {
            get {
                return ResourceManager.GetString("BreakDnColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Break up color.
        /// </summary>
        public static string BreakUpColor {
            get {
                return ResourceManager.GetString("BreakUpColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bullish.
        /// </summary>
        public static string Bullish {
            get {
                return ResourceManager.GetString("Bullish");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Button.
        /// </summary>
        public static string Button {
            get {
                return ResourceManager.GetString("Button");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy.
        /// </summary>
        public static string BUY {
            get {
                return ResourceManager.GetString("Buy");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy.
        /// </summary>
        public static string Buy {
            get {
                return ResourceManager.GetString("Buy");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy ask.
        /// </summary>
        public static string BuyAsk {
            get {
                return ResourceManager.GetString("BuyAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy bid.
        /// </summary>
        public static string BuyBid {
            get {
                return ResourceManager.GetString("BuyBid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy border.
        /// </summary>
        public static string BuyBorder {
            get {
                return ResourceManager.GetString("BuyBorder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy color.
        /// </summary>
        public static string BuyColor {
            get {
                return ResourceManager.GetString("BuyColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy limit at format.
        /// </summary>
        public static string BuyLimitAtFormat {
            get {
                return ResourceManager.GetString("BuyLimitAtFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy market.
        /// </summary>
        public static string BuyMarket {
            get {
                return ResourceManager.GetString("BuyMarket");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy orders.
        /// </summary>
        public static string BuyOrders {
            get {
                return ResourceManager.GetString("BuyOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buys.
        /// </summary>
        public static string Buys {
            get {
                return ResourceManager.GetString("Buys");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buysbackgroudcolor.
        /// </summary>
        public static string Buysbackgroudcolor {
            get {
                return ResourceManager.GetString("Buysbackgroudcolor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy sell indicator.
        /// </summary>
        public static string BuySellIndicator {
            get {
                return ResourceManager.GetString("BuySellIndicator");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy sell interval.
        /// </summary>
        public static string BuySellInterval {
            get {
                return ResourceManager.GetString("BuySellInterval");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buysfontcolor.
        /// </summary>
        public static string Buysfontcolor {
            get {
                return ResourceManager.GetString("Buysfontcolor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buyspreadtrades.
        /// </summary>
        public static string buyspreadtrades {
            get {
                return ResourceManager.GetString("buyspreadtrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy stop at format.
        /// </summary>
        public static string BuyStopAtFormat {
            get {
                return ResourceManager.GetString("BuyStopAtFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buy stop limit at format.
        /// </summary>
        public static string BuyStopLimitAtFormat {
            get {
                return ResourceManager.GetString("BuyStopLimitAtFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cache has been cleared message.
        /// </summary>
        public static string CacheHasBeenClearedMessage {
            get {
                return ResourceManager.GetString("CacheHasBeenClearedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calbe van.
        /// </summary>
        public static string CalbeVan {
            get {
                return ResourceManager.GetString("CalbeVan");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calbe van custom maximum value.
        /// </summary>
        public static string CalbeVanCustomMaximumValue {
            get {
                return ResourceManager.GetString("CalbeVanCustomMaximumValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calbe van custom maximum value description.
        /// </summary>
        public static string CalbeVanCustomMaximumValueDescription {
            get {
                return ResourceManager.GetString("CalbeVanCustomMaximumValueDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calbevan mode.
        /// </summary>
        public static string CalbevanMode {
            get {
                return ResourceManager.GetString("CalbevanMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calbe van size.
        /// </summary>
        public static string CalbeVanSize {
            get {
                return ResourceManager.GetString("CalbeVanSize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calbe van size description.
        /// </summary>
        public static string CalbeVanSizeDescription {
            get {
                return ResourceManager.GetString("CalbeVanSizeDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculate based selection.
        /// </summary>
        public static string CalculateBasedSelection {
            get {
                return ResourceManager.GetString("CalculateBasedSelection");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculated by avg price.
        /// </summary>
        public static string CalculatedByAvgPrice {
            get {
                return ResourceManager.GetString("CalculatedByAvgPrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculation.
        /// </summary>
        public static string Calculation {
            get {
                return ResourceManager.GetString("Calculation");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculation 1.
        /// </summary>
        public static string Calculation1 {
            get {
                return ResourceManager.GetString("Calculation1");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculation mode.
        /// </summary>
        public static string CalculationMode {
            get {
                return ResourceManager.GetString("CalculationMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculation settings.
        /// </summary>
        public static string CalculationSettings {
            get {
                return ResourceManager.GetString("CalculationSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculation type.
        /// </summary>
        public static string CalculationType {
            get {
                return ResourceManager.GetString("CalculationType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel all.
        /// </summary>
        public static string CancelAll {
            get {
                return ResourceManager.GetString("CancelAll");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel all orders question.
        /// </summary>
        public static string CancelAllOrdersQuestion {
            get {
                return ResourceManager.GetString("CancelAllOrdersQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel asks.
        /// </summary>
        public static string CancelAsks {
            get {
                return ResourceManager.GetString("CancelAsks");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel bids.
        /// </summary>
        public static string CancelBids {
            get {
                return ResourceManager.GetString("CancelBids");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel button.
        /// </summary>
        public static string CancelButton {
            get {
                return ResourceManager.GetString("CancelButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel limit orders.
        /// </summary>
        public static string CancelLimitOrders {
            get {
                return ResourceManager.GetString("CancelLimitOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel stop orders.
        /// </summary>
        public static string CancelStopOrders {
            get {
                return ResourceManager.GetString("CancelStopOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candle.
        /// </summary>
        public static string Candle {
            get {
                return ResourceManager.GetString("Candle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candle bar.
        /// </summary>
        public static string CandleBar {
            get {
                return ResourceManager.GetString("CandleBar");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candle border.
        /// </summary>
        public static string CandleBorder {
            get {
                return ResourceManager.GetString("CandleBorder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candle border color as body.
        /// </summary>
        public static string CandleBorderColorAsBody {
            get {
                return ResourceManager.GetString("CandleBorderColorAsBody");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candle direction.
        /// </summary>
        public static string CandleDirection {
            get {
                return ResourceManager.GetString("CandleDirection");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candle mode.
        /// </summary>
        public static string CandleMode {
            get {
                return ResourceManager.GetString("CandleMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candles.
        /// </summary>
        public static string Candles {
            get {
                return ResourceManager.GetString("Candles");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candlesborderwidth.
        /// </summary>
        public static string Candlesborderwidth {
            get {
                return ResourceManager.GetString("Candlesborderwidth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candle size to transform to clusters.
        /// </summary>
        public static string CandleSizeToTransformToClusters {
            get {
                return ResourceManager.GetString("CandleSizeToTransformToClusters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candles parameter.
        /// </summary>
        public static string CandlesParameter {
            get {
                return ResourceManager.GetString("CandlesParameter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candles receive error.
        /// </summary>
        public static string CandlesReceiveError {
            get {
                return ResourceManager.GetString("CandlesReceiveError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot workspace with license.
        /// </summary>
        public static string CannotWorkspaceWithLicense {
            get {
                return ResourceManager.GetString("CannotWorkspaceWithLicense");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cant place order.
        /// </summary>
        public static string CantPlaceOrder {
            get {
                return ResourceManager.GetString("CantPlaceOrder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category main.
        /// </summary>
        public static string CategoryMain {
            get {
                return ResourceManager.GetString("CategoryMain");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to C button tooltip.
        /// </summary>
        public static string CButtonTooltip {
            get {
                return ResourceManager.GetString("CButtonTooltip");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Center.
        /// </summary>
        public static string Center {
            get {
                return ResourceManager.GetString("Center");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Center all.
        /// </summary>
        public static string CenterAll {
            get {
                return ResourceManager.GetString("CenterAll");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Center price.
        /// </summary>
        public static string CenterPrice {
            get {
                return ResourceManager.GetString("CenterPrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change group position title.
        /// </summary>
        public static string ChangeGroupPositionTitle {
            get {
                return ResourceManager.GetString("ChangeGroupPositionTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change margin type.
        /// </summary>
        public static string ChangeMarginType {
            get {
                return ResourceManager.GetString("ChangeMarginType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change panel parameter message.
        /// </summary>
        public static string ChangePanelParameterMessage {
            get {
                return ResourceManager.GetString("ChangePanelParameterMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change password successfull.
        /// </summary>
        public static string ChangePasswordSuccessfull {
            get {
                return ResourceManager.GetString("ChangePasswordSuccessfull");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change password title.
        /// </summary>
        public static string ChangePasswordTitle {
            get {
                return ResourceManager.GetString("ChangePasswordTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change position average price error.
        /// </summary>
        public static string ChangePositionAveragePriceError {
            get {
                return ResourceManager.GetString("ChangePositionAveragePriceError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change position average price title.
        /// </summary>
        public static string ChangePositionAveragePriceTitle {
            get {
                return ResourceManager.GetString("ChangePositionAveragePriceTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changes.
        /// </summary>
        public static string Changes {
            get {
                return ResourceManager.GetString("Changes");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changes latest.
        /// </summary>
        public static string Changes_Latest {
            get {
                return ResourceManager.GetString("Changes_Latest");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changes latest count.
        /// </summary>
        public static string Changes_Latest_Count {
            get {
                return ResourceManager.GetString("Changes_Latest_Count");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change time zone.
        /// </summary>
        public static string ChangeTimeZone {
            get {
                return ResourceManager.GetString("ChangeTimeZone");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change version branch message.
        /// </summary>
        public static string ChangeVersionBranchMessage {
            get {
                return ResourceManager.GetString("ChangeVersionBranchMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change version branch title.
        /// </summary>
        public static string ChangeVersionBranchTitle {
            get {
                return ResourceManager.GetString("ChangeVersionBranchTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changing level alert.
        /// </summary>
        public static string ChangingLevelAlert {
            get {
                return ResourceManager.GetString("ChangingLevelAlert");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart custom FPS.
        /// </summary>
        public static string ChartCustomFPS {
            get {
                return ResourceManager.GetString("ChartCustomFPS");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart custom FPS description.
        /// </summary>
        public static string ChartCustomFPSDescription {
            get {
                return ResourceManager.GetString("ChartCustomFPSDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Charting hot keys.
        /// </summary>
        public static string ChartingHotKeys {
            get {
                return ResourceManager.GetString("ChartingHotKeys");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart menu.
        /// </summary>
        public static string ChartMenu {
            get {
                return ResourceManager.GetString("ChartMenu");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart menu description.
        /// </summary>
        public static string ChartMenuDescription {
            get {
                return ResourceManager.GetString("ChartMenuDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart offset.
        /// </summary>
        public static string ChartOffset {
            get {
                return ResourceManager.GetString("ChartOffset");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart settings.
        /// </summary>
        public static string ChartSettings {
            get {
                return ResourceManager.GetString("ChartSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart strategies.
        /// </summary>
        public static string ChartStrategies {
            get {
                return ResourceManager.GetString("ChartStrategies");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart strategy started.
        /// </summary>
        public static string ChartStrategyStarted {
            get {
                return ResourceManager.GetString("ChartStrategyStarted");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart strategy stopped.
        /// </summary>
        public static string ChartStrategyStopped {
            get {
                return ResourceManager.GetString("ChartStrategyStopped");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart strategy stopped on chart closed.
        /// </summary>
        public static string ChartStrategyStoppedOnChartClosed {
            get {
                return ResourceManager.GetString("ChartStrategyStoppedOnChartClosed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart strategy stopped on history data reloaded.
        /// </summary>
        public static string ChartStrategyStoppedOnHistoryDataReloaded {
            get {
                return ResourceManager.GetString("ChartStrategyStoppedOnHistoryDataReloaded");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart strategy stopped on instrument changed.
        /// </summary>
        public static string ChartStrategyStoppedOnInstrumentChanged {
            get {
                return ResourceManager.GetString("ChartStrategyStoppedOnInstrumentChanged");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart strategy stoppen on reloading strategy types.
        /// </summary>
        public static string ChartStrategyStoppenOnReloadingStrategyTypes {
            get {
                return ResourceManager.GetString("ChartStrategyStoppenOnReloadingStrategyTypes");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart strategy stoppen on time frame changed.
        /// </summary>
        public static string ChartStrategyStoppenOnTimeFrameChanged {
            get {
                return ResourceManager.GetString("ChartStrategyStoppenOnTimeFrameChanged");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart strategy suspended.
        /// </summary>
        public static string ChartStrategySuspended {
            get {
                return ResourceManager.GetString("ChartStrategySuspended");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart title.
        /// </summary>
        public static string ChartTitle {
            get {
                return ResourceManager.GetString("ChartTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart trades.
        /// </summary>
        public static string ChartTrades {
            get {
                return ResourceManager.GetString("ChartTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart visual settings.
        /// </summary>
        public static string ChartVisualSettings {
            get {
                return ResourceManager.GetString("ChartVisualSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check feed settings error message.
        /// </summary>
        public static string CheckFeedSettingsErrorMessage {
            get {
                return ResourceManager.GetString("CheckFeedSettingsErrorMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear.
        /// </summary>
        public static string Clear {
            get {
                return ResourceManager.GetString("Clear");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear start.
        /// </summary>
        public static string CLEAR_START {
            get {
                return ResourceManager.GetString("CLEAR_START");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear all current trades.
        /// </summary>
        public static string ClearAllCurrentTrades {
            get {
                return ResourceManager.GetString("ClearAllCurrentTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear all data.
        /// </summary>
        public static string ClearAllData {
            get {
                return ResourceManager.GetString("ClearAllData");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear all depth changes.
        /// </summary>
        public static string ClearAllDepthChanges {
            get {
                return ResourceManager.GetString("ClearAllDepthChanges");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear ask current trades.
        /// </summary>
        public static string ClearAskCurrentTrades {
            get {
                return ResourceManager.GetString("ClearAskCurrentTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear bid current trades.
        /// </summary>
        public static string ClearBidCurrentTrades {
            get {
                return ResourceManager.GetString("ClearBidCurrentTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear database message.
        /// </summary>
        public static string ClearDatabaseMessage {
            get {
                return ResourceManager.GetString("ClearDatabaseMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clearing local cache error.
        /// </summary>
        public static string ClearingLocalCacheError {
            get {
                return ResourceManager.GetString("ClearingLocalCacheError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear statistics question.
        /// </summary>
        public static string ClearStatisticsQuestion {
            get {
                return ResourceManager.GetString("ClearStatisticsQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear statistics with open positions question.
        /// </summary>
        public static string ClearStatisticsWithOpenPositionsQuestion {
            get {
                return ResourceManager.GetString("ClearStatisticsWithOpenPositionsQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear trades.
        /// </summary>
        public static string ClearTrades {
            get {
                return ResourceManager.GetString("ClearTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clickthe escbuttontoremovearange.
        /// </summary>
        public static string ClicktheEscbuttontoremovearange {
            get {
                return ResourceManager.GetString("ClicktheEscbuttontoremovearange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clone exchange.
        /// </summary>
        public static string CloneExchange {
            get {
                return ResourceManager.GetString("CloneExchange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close application has active window question message.
        /// </summary>
        public static string CloseApplicationHasActiveWindowQuestionMessage {
            get {
                return ResourceManager.GetString("CloseApplicationHasActiveWindowQuestionMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close application question message.
        /// </summary>
        public static string CloseApplicationQuestionMessage {
            get {
                return ResourceManager.GetString("CloseApplicationQuestionMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close application title.
        /// </summary>
        public static string CloseApplicationTitle {
            get {
                return ResourceManager.GetString("CloseApplicationTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close button.
        /// </summary>
        public static string CloseButton {
            get {
                return ResourceManager.GetString("CloseButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close current workspace has active window question message.
        /// </summary>
        public static string CloseCurrentWorkspaceHasActiveWindowQuestionMessage {
            get {
                return ResourceManager.GetString("CloseCurrentWorkspaceHasActiveWindowQuestionMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close current workspace question message.
        /// </summary>
        public static string CloseCurrentWorkspaceQuestionMessage {
            get {
                return ResourceManager.GetString("CloseCurrentWorkspaceQuestionMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Closed PL.
        /// </summary>
        public static string ClosedPL {
            get {
                return ResourceManager.GetString("ClosedPL");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close on trigger.
        /// </summary>
        public static string CloseOnTrigger {
            get {
                return ResourceManager.GetString("CloseOnTrigger");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close on trigger description.
        /// </summary>
        public static string CloseOnTriggerDescription {
            get {
                return ResourceManager.GetString("CloseOnTriggerDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close outstanding orders.
        /// </summary>
        public static string CloseOutstandingOrders {
            get {
                return ResourceManager.GetString("CloseOutstandingOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close panel title.
        /// </summary>
        public static string ClosePanelTitle {
            get {
                return ResourceManager.GetString("ClosePanelTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close position.
        /// </summary>
        public static string ClosePosition {
            get {
                return ResourceManager.GetString("ClosePosition");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close position confirmation.
        /// </summary>
        public static string ClosePositionConfirmation {
            get {
                return ResourceManager.GetString("ClosePositionConfirmation");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close position question.
        /// </summary>
        public static string ClosePositionQuestion {
            get {
                return ResourceManager.GetString("ClosePositionQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close position title.
        /// </summary>
        public static string ClosePositionTitle {
            get {
                return ResourceManager.GetString("ClosePositionTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close price.
        /// </summary>
        public static string ClosePrice {
            get {
                return ResourceManager.GetString("ClosePrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close time.
        /// </summary>
        public static string CloseTime {
            get {
                return ResourceManager.GetString("CloseTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close volume.
        /// </summary>
        public static string CloseVolume {
            get {
                return ResourceManager.GetString("CloseVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Closing worksapce ttile.
        /// </summary>
        public static string ClosingWorksapceTtile {
            get {
                return ResourceManager.GetString("ClosingWorksapceTtile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Closing workspace by panels message.
        /// </summary>
        public static string ClosingWorkspaceByPanelsMessage {
            get {
                return ResourceManager.GetString("ClosingWorkspaceByPanelsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clusters.
        /// </summary>
        public static string Clusters {
            get {
                return ResourceManager.GetString("Clusters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clusters content.
        /// </summary>
        public static string ClustersContent {
            get {
                return ResourceManager.GetString("ClustersContent");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cluster selection transparency.
        /// </summary>
        public static string ClusterSelectionTransparency {
            get {
                return ResourceManager.GetString("ClusterSelectionTransparency");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clusters outer border.
        /// </summary>
        public static string ClustersOuterBorder {
            get {
                return ResourceManager.GetString("ClustersOuterBorder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clusters settings.
        /// </summary>
        public static string ClustersSettings {
            get {
                return ResourceManager.GetString("ClustersSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cluster statistic.
        /// </summary>
        public static string ClusterStatistic {
            get {
                return ResourceManager.GetString("ClusterStatistic");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cluster statistic description.
        /// </summary>
        public static string ClusterStatisticDescription {
            get {
                return ResourceManager.GetString("ClusterStatisticDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cluster statistic full description.
        /// </summary>
        public static string ClusterStatisticFullDescription {
            get {
                return ResourceManager.GetString("ClusterStatisticFullDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Code.
        /// </summary>
        public static string Code {
            get {
                return ResourceManager.GetString("Code");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color.
        /// </summary>
        public static string Color {
            get {
                return ResourceManager.GetString("Color");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Colors.
        /// </summary>
        public static string Colors {
            get {
                return ResourceManager.GetString("Colors");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color scheme.
        /// </summary>
        public static string ColorScheme {
            get {
                return ResourceManager.GetString("ColorScheme");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color settings.
        /// </summary>
        public static string ColorSettings {
            get {
                return ResourceManager.GetString("ColorSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Colors profile.
        /// </summary>
        public static string ColorsProfile {
            get {
                return ResourceManager.GetString("ColorsProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color step.
        /// </summary>
        public static string ColorStep {
            get {
                return ResourceManager.GetString("ColorStep");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color step description.
        /// </summary>
        public static string ColorStepDescription {
            get {
                return ResourceManager.GetString("ColorStepDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Columns.
        /// </summary>
        public static string Columns {
            get {
                return ResourceManager.GetString("Columns");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Column witdh error.
        /// </summary>
        public static string ColumnWitdhError {
            get {
                return ResourceManager.GetString("ColumnWitdhError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Combine small trades.
        /// </summary>
        public static string CombineSmallTrades {
            get {
                return ResourceManager.GetString("CombineSmallTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Comment column.
        /// </summary>
        public static string CommentColumn {
            get {
                return ResourceManager.GetString("CommentColumn");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Commission column.
        /// </summary>
        public static string CommissionColumn {
            get {
                return ResourceManager.GetString("CommissionColumn");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Commission level.
        /// </summary>
        public static string CommissionLevel {
            get {
                return ResourceManager.GetString("CommissionLevel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Commission rates.
        /// </summary>
        public static string CommissionRates {
            get {
                return ResourceManager.GetString("CommissionRates");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Common.
        /// </summary>
        public static string Common {
            get {
                return ResourceManager.GetString("Common");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Common settings.
        /// </summary>
        public static string CommonSettings {
            get {
                return ResourceManager.GetString("CommonSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Common settings title.
        /// </summary>
        public static string CommonSettingsTitle {
            get {
                return ResourceManager.GetString("CommonSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compact.
        /// </summary>
        public static string Compact {
            get {
                return ResourceManager.GetString("Compact");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compact descriptin.
        /// </summary>
        public static string CompactDescriptin {
            get {
                return ResourceManager.GetString("CompactDescriptin");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connect.
        /// </summary>
        public static string Connect {
            get {
                return ResourceManager.GetString("Connect");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connect button.
        /// </summary>
        public static string ConnectButton {
            get {
                return ResourceManager.GetString("ConnectButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connected.
        /// </summary>
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connecting.
        /// </summary>
        public static string Connecting {
            get {
                return ResourceManager.GetString("Connecting");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connecting to server message.
        /// </summary>
        public static string ConnectingToServerMessage {
            get {
                return ResourceManager.GetString("ConnectingToServerMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection.
        /// </summary>
        public static string Connection {
            get {
                return ResourceManager.GetString("Connection");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection error.
        /// </summary>
        public static string ConnectionError {
            get {
                return ResourceManager.GetString("ConnectionError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection failed.
        /// </summary>
        public static string ConnectionFailed {
            get {
                return ResourceManager.GetString("ConnectionFailed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection failed message.
        /// </summary>
        public static string ConnectionFailedMessage {
            get {
                return ResourceManager.GetString("ConnectionFailedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection initialization.
        /// </summary>
        public static string ConnectionInitialization {
            get {
                return ResourceManager.GetString("ConnectionInitialization");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection license expired.
        /// </summary>
        public static string ConnectionLicenseExpired {
            get {
                return ResourceManager.GetString("ConnectionLicenseExpired");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection name.
        /// </summary>
        public static string ConnectionName {
            get {
                return ResourceManager.GetString("ConnectionName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection name description.
        /// </summary>
        public static string ConnectionNameDescription {
            get {
                return ResourceManager.GetString("ConnectionNameDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connections.
        /// </summary>
        public static string Connections {
            get {
                return ResourceManager.GetString("Connections");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection settings.
        /// </summary>
        public static string ConnectionSettings {
            get {
                return ResourceManager.GetString("ConnectionSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connections list title.
        /// </summary>
        public static string ConnectionsListTitle {
            get {
                return ResourceManager.GetString("ConnectionsListTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection success.
        /// </summary>
        public static string ConnectionSuccess {
            get {
                return ResourceManager.GetString("ConnectionSuccess");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connector formart.
        /// </summary>
        public static string ConnectorFormart {
            get {
                return ResourceManager.GetString("ConnectorFormart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connector not supported settings message.
        /// </summary>
        public static string ConnectorNotSupportedSettingsMessage {
            get {
                return ResourceManager.GetString("ConnectorNotSupportedSettingsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connector settings changes message.
        /// </summary>
        public static string ConnectorSettingsChangesMessage {
            get {
                return ResourceManager.GetString("ConnectorSettingsChangesMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connect sound.
        /// </summary>
        public static string ConnectSound {
            get {
                return ResourceManager.GetString("ConnectSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Content.
        /// </summary>
        public static string Content {
            get {
                return ResourceManager.GetString("Content");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continue loading platform choose action.
        /// </summary>
        public static string ContinueLoadingPlatformChooseAction {
            get {
                return ResourceManager.GetString("ContinueLoadingPlatformChooseAction");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continue values.
        /// </summary>
        public static string ContinueValues {
            get {
                return ResourceManager.GetString("ContinueValues");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continuous contract profile source.
        /// </summary>
        public static string ContinuousContractProfileSource {
            get {
                return ResourceManager.GetString("ContinuousContractProfileSource");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continuous profile source.
        /// </summary>
        public static string ContinuousProfileSource {
            get {
                return ResourceManager.GetString("ContinuousProfileSource");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contract.
        /// </summary>
        public static string Contract {
            get {
                return ResourceManager.GetString("Contract");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contract value.
        /// </summary>
        public static string ContractValue {
            get {
                return ResourceManager.GetString("ContractValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contrast.
        /// </summary>
        public static string Contrast {
            get {
                return ResourceManager.GetString("Contrast");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy all.
        /// </summary>
        public static string CopyAll {
            get {
                return ResourceManager.GetString("CopyAll");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy layout title.
        /// </summary>
        public static string CopyLayoutTitle {
            get {
                return ResourceManager.GetString("CopyLayoutTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy selected.
        /// </summary>
        public static string CopySelected {
            get {
                return ResourceManager.GetString("CopySelected");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy workspace title.
        /// </summary>
        public static string CopyWorkspaceTitle {
            get {
                return ResourceManager.GetString("CopyWorkspaceTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to COT reports.
        /// </summary>
        public static string COTReports {
            get {
                return ResourceManager.GetString("COTReports");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to COT reports description.
        /// </summary>
        public static string COTReportsDescription {
            get {
                return ResourceManager.GetString("COTReportsDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to CQG new demo.
        /// </summary>
        public static string CQGNewDemo {
            get {
                return ResourceManager.GetString("CQGNewDemo");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to CQG new demo title.
        /// </summary>
        public static string CQGNewDemoTitle {
            get {
                return ResourceManager.GetString("CQGNewDemoTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Creating modules.
        /// </summary>
        public static string CreatingModules {
            get {
                return ResourceManager.GetString("CreatingModules");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cross alert.
        /// </summary>
        public static string CrossAlert {
            get {
                return ResourceManager.GetString("CrossAlert");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cross hair.
        /// </summary>
        public static string CrossHair {
            get {
                return ResourceManager.GetString("CrossHair");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Crosshair border mode.
        /// </summary>
        public static string CrosshairBorderMode {
            get {
                return ResourceManager.GetString("CrosshairBorderMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Crypto currencies.
        /// </summary>
        public static string CryptoCurrencies {
            get {
                return ResourceManager.GetString("CryptoCurrencies");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cum ticks mode warning.
        /// </summary>
        public static string CumTicksModeWarning {
            get {
                return ResourceManager.GetString("CumTicksModeWarning");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cumulative asks.
        /// </summary>
        public static string CumulativeAsks {
            get {
                return ResourceManager.GetString("CumulativeAsks");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cumulative bids.
        /// </summary>
        public static string CumulativeBids {
            get {
                return ResourceManager.GetString("CumulativeBids");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cumulative mode.
        /// </summary>
        public static string CumulativeMode {
            get {
                return ResourceManager.GetString("CumulativeMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cumulative trade.
        /// </summary>
        public static string CumulativeTrade {
            get {
                return ResourceManager.GetString("CumulativeTrade");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cumulative trades.
        /// </summary>
        public static string CumulativeTrades {
            get {
                return ResourceManager.GetString("CumulativeTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cumulative trades filters category.
        /// </summary>
        public static string CumulativeTradesFiltersCategory {
            get {
                return ResourceManager.GetString("CumulativeTradesFiltersCategory");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cumulative values.
        /// </summary>
        public static string CumulativeValues {
            get {
                return ResourceManager.GetString("CumulativeValues");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current contract profile source.
        /// </summary>
        public static string CurrentContractProfileSource {
            get {
                return ResourceManager.GetString("CurrentContractProfileSource");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current day.
        /// </summary>
        public static string CurrentDay {
            get {
                return ResourceManager.GetString("CurrentDay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current day back ground.
        /// </summary>
        public static string CurrentDayBackGround {
            get {
                return ResourceManager.GetString("CurrentDayBackGround");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current day value.
        /// </summary>
        public static string CurrentDayValue {
            get {
                return ResourceManager.GetString("CurrentDayValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current month.
        /// </summary>
        public static string CurrentMonth {
            get {
                return ResourceManager.GetString("CurrentMonth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current month value.
        /// </summary>
        public static string CurrentMonthValue {
            get {
                return ResourceManager.GetString("CurrentMonthValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current price.
        /// </summary>
        public static string CurrentPrice {
            get {
                return ResourceManager.GetString("CurrentPrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current session not available validation message.
        /// </summary>
        public static string CurrentSessionNotAvailableValidationMessage {
            get {
                return ResourceManager.GetString("CurrentSessionNotAvailableValidationMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current time.
        /// </summary>
        public static string CurrentTime {
            get {
                return ResourceManager.GetString("CurrentTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current week.
        /// </summary>
        public static string CurrentWeek {
            get {
                return ResourceManager.GetString("CurrentWeek");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current week value.
        /// </summary>
        public static string CurrentWeekValue {
            get {
                return ResourceManager.GetString("CurrentWeekValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current workspace has active window message.
        /// </summary>
        public static string CurrentWorkspaceHasActiveWindowMessage {
            get {
                return ResourceManager.GetString("CurrentWorkspaceHasActiveWindowMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom begin time.
        /// </summary>
        public static string CustomBeginTime {
            get {
                return ResourceManager.GetString("CustomBeginTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom end time.
        /// </summary>
        public static string CustomEndTime {
            get {
                return ResourceManager.GetString("CustomEndTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom heatmap scheme.
        /// </summary>
        public static string CustomHeatmapScheme {
            get {
                return ResourceManager.GetString("CustomHeatmapScheme");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom hor grid step.
        /// </summary>
        public static string CustomHorGridStep {
            get {
                return ResourceManager.GetString("CustomHorGridStep");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom proportion.
        /// </summary>
        public static string CustomProportion {
            get {
                return ResourceManager.GetString("CustomProportion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Customproportionhistogramvolume.
        /// </summary>
        public static string Customproportionhistogramvolume {
            get {
                return ResourceManager.GetString("Customproportionhistogramvolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Customproportionhistogramvolumedesc.
        /// </summary>
        public static string Customproportionhistogramvolumedesc {
            get {
                return ResourceManager.GetString("Customproportionhistogramvolumedesc");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom proportioninlots.
        /// </summary>
        public static string CustomProportioninlots {
            get {
                return ResourceManager.GetString("CustomProportioninlots");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom row height.
        /// </summary>
        public static string CustomRowHeight {
            get {
                return ResourceManager.GetString("CustomRowHeight");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom scale.
        /// </summary>
        public static string CustomScale {
            get {
                return ResourceManager.GetString("CustomScale");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom time description.
        /// </summary>
        public static string CustomTimeDescription {
            get {
                return ResourceManager.GetString("CustomTimeDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom time frame.
        /// </summary>
        public static string CustomTimeFrame {
            get {
                return ResourceManager.GetString("CustomTimeFrame");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom time frame description.
        /// </summary>
        public static string CustomTimeFrameDescription {
            get {
                return ResourceManager.GetString("CustomTimeFrameDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom value.
        /// </summary>
        public static string CustomValue {
            get {
                return ResourceManager.GetString("CustomValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom vert grid step.
        /// </summary>
        public static string CustomVertGridStep {
            get {
                return ResourceManager.GetString("CustomVertGridStep");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cuttoolongtext.
        /// </summary>
        public static string Cuttoolongtext {
            get {
                return ResourceManager.GetString("Cuttoolongtext");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Daily.
        /// </summary>
        public static string Daily {
            get {
                return ResourceManager.GetString("Daily");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dash style.
        /// </summary>
        public static string DashStyle {
            get {
                return ResourceManager.GetString("DashStyle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Database.
        /// </summary>
        public static string Database {
            get {
                return ResourceManager.GetString("Database");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Database backup period.
        /// </summary>
        public static string DatabaseBackupPeriod {
            get {
                return ResourceManager.GetString("DatabaseBackupPeriod");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data only up to format.
        /// </summary>
        public static string DataOnlyUpToFormat {
            get {
                return ResourceManager.GetString("DataOnlyUpToFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data server.
        /// </summary>
        public static string DataServer {
            get {
                return ResourceManager.GetString("DataServer");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Day.
        /// </summary>
        public static string Day {
            get {
                return ResourceManager.GetString("Day");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Day description.
        /// </summary>
        public static string DayDescription {
            get {
                return ResourceManager.GetString("DayDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Days.
        /// </summary>
        public static string Days {
            get {
                return ResourceManager.GetString("Days");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Days back with volumes.
        /// </summary>
        public static string DaysBackWithVolumes {
            get {
                return ResourceManager.GetString("DaysBackWithVolumes");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Days back with volumes description.
        /// </summary>
        public static string DaysBackWithVolumesDescription {
            get {
                return ResourceManager.GetString("DaysBackWithVolumesDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debug.
        /// </summary>
        public static string Debug {
            get {
                return ResourceManager.GetString("Debug");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default column note.
        /// </summary>
        public static string DefaultColumnNote {
            get {
                return ResourceManager.GetString("DefaultColumnNote");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default days.
        /// </summary>
        public static string DefaultDays {
            get {
                return ResourceManager.GetString("DefaultDays");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default instructions.
        /// </summary>
        public static string DefaultInstructions {
            get {
                return ResourceManager.GetString("DefaultInstructions");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default layout name.
        /// </summary>
        public static string DefaultLayoutName {
            get {
                return ResourceManager.GetString("DefaultLayoutName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default panel parameter template name.
        /// </summary>
        public static string DefaultPanelParameterTemplateName {
            get {
                return ResourceManager.GetString("DefaultPanelParameterTemplateName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default template file damaged.
        /// </summary>
        public static string DefaultTemplateFileDamaged {
            get {
                return ResourceManager.GetString("DefaultTemplateFileDamaged");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default warning message.
        /// </summary>
        public static string DefaultWarningMessage {
            get {
                return ResourceManager.GetString("DefaultWarningMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default workspace name.
        /// </summary>
        public static string DefaultWorkspaceName {
            get {
                return ResourceManager.GetString("DefaultWorkspaceName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete all.
        /// </summary>
        public static string DeleteAll {
            get {
                return ResourceManager.GetString("DeleteAll");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete all drawing objects question.
        /// </summary>
        public static string DeleteAllDrawingObjectsQuestion {
            get {
                return ResourceManager.GetString("DeleteAllDrawingObjectsQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete button.
        /// </summary>
        public static string DeleteButton {
            get {
                return ResourceManager.GetString("DeleteButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete connector settings message.
        /// </summary>
        public static string DeleteConnectorSettingsMessage {
            get {
                return ResourceManager.GetString("DeleteConnectorSettingsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete connector settings title.
        /// </summary>
        public static string DeleteConnectorSettingsTitle {
            get {
                return ResourceManager.GetString("DeleteConnectorSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete drawing object question.
        /// </summary>
        public static string DeleteDrawingObjectQuestion {
            get {
                return ResourceManager.GetString("DeleteDrawingObjectQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete layout message.
        /// </summary>
        public static string DeleteLayoutMessage {
            get {
                return ResourceManager.GetString("DeleteLayoutMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete layout title.
        /// </summary>
        public static string DeleteLayoutTitle {
            get {
                return ResourceManager.GetString("DeleteLayoutTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete layout with panels message.
        /// </summary>
        public static string DeleteLayoutWithPanelsMessage {
            get {
                return ResourceManager.GetString("DeleteLayoutWithPanelsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete news feed.
        /// </summary>
        public static string DeleteNewsFeed {
            get {
                return ResourceManager.GetString("DeleteNewsFeed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete panel parameter template message.
        /// </summary>
        public static string DeletePanelParameterTemplateMessage {
            get {
                return ResourceManager.GetString("DeletePanelParameterTemplateMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete selected.
        /// </summary>
        public static string DeleteSelected {
            get {
                return ResourceManager.GetString("DeleteSelected");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete server message.
        /// </summary>
        public static string DeleteServerMessage {
            get {
                return ResourceManager.GetString("DeleteServerMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete workspace message.
        /// </summary>
        public static string DeleteWorkspaceMessage {
            get {
                return ResourceManager.GetString("DeleteWorkspaceMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete workspace with panels message.
        /// </summary>
        public static string DeleteWorkspaceWithPanelsMessage {
            get {
                return ResourceManager.GetString("DeleteWorkspaceWithPanelsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delta.
        /// </summary>
        public static string Delta {
            get {
                return ResourceManager.GetString("Delta");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delta centered.
        /// </summary>
        public static string DeltaCentered {
            get {
                return ResourceManager.GetString("DeltaCentered");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delta color.
        /// </summary>
        public static string DeltaColor {
            get {
                return ResourceManager.GetString("DeltaColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delta colored.
        /// </summary>
        public static string DeltaColored {
            get {
                return ResourceManager.GetString("DeltaColored");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delta filter.
        /// </summary>
        public static string DeltaFilter {
            get {
                return ResourceManager.GetString("DeltaFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delta histogram.
        /// </summary>
        public static string DeltaHistogram {
            get {
                return ResourceManager.GetString("DeltaHistogram");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delta imbalance.
        /// </summary>
        public static string DeltaImbalance {
            get {
                return ResourceManager.GetString("DeltaImbalance");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delta V2.
        /// </summary>
        public static string DeltaV2 {
            get {
                return ResourceManager.GetString("DeltaV2");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Demo account.
        /// </summary>
        public static string DemoAccount {
            get {
                return ResourceManager.GetString("DemoAccount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Demo tariffs header.
        /// </summary>
        public static string DemoTariffsHeader {
            get {
                return ResourceManager.GetString("DemoTariffsHeader");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Depth levels count.
        /// </summary>
        public static string DepthLevelsCount {
            get {
                return ResourceManager.GetString("DepthLevelsCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Depth of market.
        /// </summary>
        public static string DepthOfMarket {
            get {
                return ResourceManager.GetString("DepthOfMarket");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description of.
        /// </summary>
        public static string DescriptionOf {
            get {
                return ResourceManager.GetString("DescriptionOf");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer background.
        /// </summary>
        public static string DesignerBackground {
            get {
                return ResourceManager.GetString("DesignerBackground");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer content.
        /// </summary>
        public static string DesignerContent {
            get {
                return ResourceManager.GetString("DesignerContent");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer fixed X.
        /// </summary>
        public static string DesignerFixedX {
            get {
                return ResourceManager.GetString("DesignerFixedX");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer fixed Y.
        /// </summary>
        public static string DesignerFixedY {
            get {
                return ResourceManager.GetString("DesignerFixedY");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer font size.
        /// </summary>
        public static string DesignerFontSize {
            get {
                return ResourceManager.GetString("DesignerFontSize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer foreground.
        /// </summary>
        public static string DesignerForeground {
            get {
                return ResourceManager.GetString("DesignerForeground");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer height.
        /// </summary>
        public static string DesignerHeight {
            get {
                return ResourceManager.GetString("DesignerHeight");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer negative background.
        /// </summary>
        public static string DesignerNegativeBackground {
            get {
                return ResourceManager.GetString("DesignerNegativeBackground");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer negative color.
        /// </summary>
        public static string DesignerNegativeColor {
            get {
                return ResourceManager.GetString("DesignerNegativeColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer positive background.
        /// </summary>
        public static string DesignerPositiveBackground {
            get {
                return ResourceManager.GetString("DesignerPositiveBackground");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer positive color.
        /// </summary>
        public static string DesignerPositiveColor {
            get {
                return ResourceManager.GetString("DesignerPositiveColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer stretch horizontally.
        /// </summary>
        public static string DesignerStretchHorizontally {
            get {
                return ResourceManager.GetString("DesignerStretchHorizontally");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer stretch vertically.
        /// </summary>
        public static string DesignerStretchVertically {
            get {
                return ResourceManager.GetString("DesignerStretchVertically");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer visibility.
        /// </summary>
        public static string DesignerVisibility {
            get {
                return ResourceManager.GetString("DesignerVisibility");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer volume.
        /// </summary>
        public static string DesignerVolume {
            get {
                return ResourceManager.GetString("DesignerVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer width.
        /// </summary>
        public static string DesignerWidth {
            get {
                return ResourceManager.GetString("DesignerWidth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer X.
        /// </summary>
        public static string DesignerX {
            get {
                return ResourceManager.GetString("DesignerX");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer Y.
        /// </summary>
        public static string DesignerY {
            get {
                return ResourceManager.GetString("DesignerY");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer zero background.
        /// </summary>
        public static string DesignerZeroBackground {
            get {
                return ResourceManager.GetString("DesignerZeroBackground");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer zero color.
        /// </summary>
        public static string DesignerZeroColor {
            get {
                return ResourceManager.GetString("DesignerZeroColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Detect not loaded modules.
        /// </summary>
        public static string DetectNotLoadedModules {
            get {
                return ResourceManager.GetString("DetectNotLoadedModules");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dev color.
        /// </summary>
        public static string DevColor {
            get {
                return ResourceManager.GetString("DevColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Diamond txt.
        /// </summary>
        public static string DiamondTxt {
            get {
                return ResourceManager.GetString("DiamondTxt");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Digits after comma.
        /// </summary>
        public static string DigitsAfterComma {
            get {
                return ResourceManager.GetString("DigitsAfterComma");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Digits after comma description.
        /// </summary>
        public static string DigitsAfterCommaDescription {
            get {
                return ResourceManager.GetString("DigitsAfterCommaDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Direction.
        /// </summary>
        public static string Direction {
            get {
                return ResourceManager.GetString("Direction");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Direction maker width.
        /// </summary>
        public static string DirectionMakerWidth {
            get {
                return ResourceManager.GetString("DirectionMakerWidth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disable enable alert notification.
        /// </summary>
        public static string DisableEnableAlertNotification {
            get {
                return ResourceManager.GetString("DisableEnableAlertNotification");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disable enable alert sound.
        /// </summary>
        public static string DisableEnableAlertSound {
            get {
                return ResourceManager.GetString("DisableEnableAlertSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disable enable market replay.
        /// </summary>
        public static string DisableEnableMarketReplay {
            get {
                return ResourceManager.GetString("DisableEnableMarketReplay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnected.
        /// </summary>
        public static string Disconnected {
            get {
                return ResourceManager.GetString("Disconnected");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnect sound.
        /// </summary>
        public static string DisconnectSound {
            get {
                return ResourceManager.GetString("DisconnectSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display name.
        /// </summary>
        public static string DisplayName {
            get {
                return ResourceManager.GetString("DisplayName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Divider.
        /// </summary>
        public static string Divider {
            get {
                return ResourceManager.GetString("Divider");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Divider description.
        /// </summary>
        public static string DividerDescription {
            get {
                return ResourceManager.GetString("DividerDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dn candle.
        /// </summary>
        public static string DnCandle {
            get {
                return ResourceManager.GetString("DnCandle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Doji bar color.
        /// </summary>
        public static string DojiBarColor {
            get {
                return ResourceManager.GetString("DojiBarColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to DOM.
        /// </summary>
        public static string DOM {
            get {
                return ResourceManager.GetString("DOM");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dom changes.
        /// </summary>
        public static string DomChanges {
            get {
                return ResourceManager.GetString("DomChanges");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dom depth.
        /// </summary>
        public static string DomDepth {
            get {
                return ResourceManager.GetString("DomDepth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do not show above chart.
        /// </summary>
        public static string DoNotShowAboveChart {
            get {
                return ResourceManager.GetString("DoNotShowAboveChart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dont loaded workspace.
        /// </summary>
        public static string DontLoadedWorkspace {
            get {
                return ResourceManager.GetString("DontLoadedWorkspace");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dont load workspace item.
        /// </summary>
        public static string DontLoadWorkspaceItem {
            get {
                return ResourceManager.GetString("DontLoadWorkspaceItem");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dot txt.
        /// </summary>
        public static string DotTxt {
            get {
                return ResourceManager.GetString("DotTxt");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Down arrow.
        /// </summary>
        public static string DownArrow {
            get {
                return ResourceManager.GetString("DownArrow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Down bar color.
        /// </summary>
        public static string DownBarColor {
            get {
                return ResourceManager.GetString("DownBarColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Down candle color.
        /// </summary>
        public static string DownCandleColor {
            get {
                return ResourceManager.GetString("DownCandleColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Down color.
        /// </summary>
        public static string DownColor {
            get {
                return ResourceManager.GetString("DownColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Down speed market replay.
        /// </summary>
        public static string DownSpeedMarketReplay {
            get {
                return ResourceManager.GetString("DownSpeedMarketReplay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Down tick background.
        /// </summary>
        public static string DownTickBackground {
            get {
                return ResourceManager.GetString("DownTickBackground");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Down tick text.
        /// </summary>
        public static string DownTickText {
            get {
                return ResourceManager.GetString("DownTickText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Doyouwanttocancelorders.
        /// </summary>
        public static string Doyouwanttocancelorders {
            get {
                return ResourceManager.GetString("Doyouwanttocancelorders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Doyouwanttomodifyorder.
        /// </summary>
        public static string Doyouwanttomodifyorder {
            get {
                return ResourceManager.GetString("Doyouwanttomodifyorder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Doyouwanttomodifyorders.
        /// </summary>
        public static string Doyouwanttomodifyorders {
            get {
                return ResourceManager.GetString("Doyouwanttomodifyorders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Doyouwanttoplacemarketorder.
        /// </summary>
        public static string Doyouwanttoplacemarketorder {
            get {
                return ResourceManager.GetString("Doyouwanttoplacemarketorder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dragn drop mode.
        /// </summary>
        public static string DragnDropMode {
            get {
                return ResourceManager.GetString("DragnDropMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Draw borders.
        /// </summary>
        public static string DrawBorders {
            get {
                return ResourceManager.GetString("DrawBorders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Drawcandleborder.
        /// </summary>
        public static string Drawcandleborder {
            get {
                return ResourceManager.GetString("Drawcandleborder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Drawing mode.
        /// </summary>
        public static string DrawingMode {
            get {
                return ResourceManager.GetString("DrawingMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Drawing objects.
        /// </summary>
        public static string DrawingObjects {
            get {
                return ResourceManager.GetString("DrawingObjects");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Drawing objects list.
        /// </summary>
        public static string DrawingObjectsList {
            get {
                return ResourceManager.GetString("DrawingObjectsList");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to DX feed main W indow T itle format.
        /// </summary>
        public static string DXFeedMainWIndowTItleFormat {
            get {
                return ResourceManager.GetString("DXFeedMainWIndowTItleFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Each different.
        /// </summary>
        public static string EachDifferent {
            get {
                return ResourceManager.GetString("EachDifferent");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit button.
        /// </summary>
        public static string EditButton {
            get {
                return ResourceManager.GetString("EditButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit comment.
        /// </summary>
        public static string EditComment {
            get {
                return ResourceManager.GetString("EditComment");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit exchange.
        /// </summary>
        public static string EditExchange {
            get {
                return ResourceManager.GetString("EditExchange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit instrument exchange.
        /// </summary>
        public static string EditInstrumentExchange {
            get {
                return ResourceManager.GetString("EditInstrumentExchange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit news feed.
        /// </summary>
        public static string EditNewsFeed {
            get {
                return ResourceManager.GetString("EditNewsFeed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit portfolio group title.
        /// </summary>
        public static string EditPortfolioGroupTitle {
            get {
                return ResourceManager.GetString("EditPortfolioGroupTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit workspace button.
        /// </summary>
        public static string EditWorkspaceButton {
            get {
                return ResourceManager.GetString("EditWorkspaceButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit workspace title.
        /// </summary>
        public static string EditWorkspaceTitle {
            get {
                return ResourceManager.GetString("EditWorkspaceTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Effective price.
        /// </summary>
        public static string EffectivePrice {
            get {
                return ResourceManager.GetString("EffectivePrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ellipse.
        /// </summary>
        public static string Ellipse {
            get {
                return ResourceManager.GetString("Ellipse");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ellipse 2.
        /// </summary>
        public static string Ellipse2 {
            get {
                return ResourceManager.GetString("Ellipse2");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email from.
        /// </summary>
        public static string EmailFrom {
            get {
                return ResourceManager.GetString("EmailFrom");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email from description.
        /// </summary>
        public static string EmailFromDescription {
            get {
                return ResourceManager.GetString("EmailFromDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email invalid format error.
        /// </summary>
        public static string EmailInvalidFormatError {
            get {
                return ResourceManager.GetString("EmailInvalidFormatError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email is required error.
        /// </summary>
        public static string EmailIsRequiredError {
            get {
                return ResourceManager.GetString("EmailIsRequiredError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email smtp login.
        /// </summary>
        public static string EmailSmtpLogin {
            get {
                return ResourceManager.GetString("EmailSmtpLogin");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email smtp login description.
        /// </summary>
        public static string EmailSmtpLoginDescription {
            get {
                return ResourceManager.GetString("EmailSmtpLoginDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email smtp password.
        /// </summary>
        public static string EmailSmtpPassword {
            get {
                return ResourceManager.GetString("EmailSmtpPassword");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email smtp password description.
        /// </summary>
        public static string EmailSmtpPasswordDescription {
            get {
                return ResourceManager.GetString("EmailSmtpPasswordDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email smtp server.
        /// </summary>
        public static string EmailSmtpServer {
            get {
                return ResourceManager.GetString("EmailSmtpServer");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email smtp server description.
        /// </summary>
        public static string EmailSmtpServerDescription {
            get {
                return ResourceManager.GetString("EmailSmtpServerDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email to.
        /// </summary>
        public static string EmailTo {
            get {
                return ResourceManager.GetString("EmailTo");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email to description.
        /// </summary>
        public static string EmailToDescription {
            get {
                return ResourceManager.GetString("EmailToDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empty.
        /// </summary>
        public static string Empty {
            get {
                return ResourceManager.GetString("Empty");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        public static string Enabled {
            get {
                return ResourceManager.GetString("Enabled");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable sound alert.
        /// </summary>
        public static string EnableSoundAlert {
            get {
                return ResourceManager.GetString("EnableSoundAlert");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable ssl.
        /// </summary>
        public static string EnableSsl {
            get {
                return ResourceManager.GetString("EnableSsl");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable trade on one click.
        /// </summary>
        public static string EnableTradeOnOneClick {
            get {
                return ResourceManager.GetString("EnableTradeOnOneClick");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable trade on one click description.
        /// </summary>
        public static string EnableTradeOnOneClickDescription {
            get {
                return ResourceManager.GetString("EnableTradeOnOneClickDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End.
        /// </summary>
        public static string End {
            get {
                return ResourceManager.GetString("End");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End active session message.
        /// </summary>
        public static string EndActiveSessionMessage {
            get {
                return ResourceManager.GetString("EndActiveSessionMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End day.
        /// </summary>
        public static string EndDay {
            get {
                return ResourceManager.GetString("EndDay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End day description.
        /// </summary>
        public static string EndDayDescription {
            get {
                return ResourceManager.GetString("EndDayDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End line as arrow.
        /// </summary>
        public static string EndLineAsArrow {
            get {
                return ResourceManager.GetString("EndLineAsArrow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Endpoint.
        /// </summary>
        public static string Endpoint {
            get {
                return ResourceManager.GetString("Endpoint");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End point invalid format.
        /// </summary>
        public static string EndPointInvalidFormat {
            get {
                return ResourceManager.GetString("EndPointInvalidFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End point is required.
        /// </summary>
        public static string EndPointIsRequired {
            get {
                return ResourceManager.GetString("EndPointIsRequired");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End time.
        /// </summary>
        public static string EndTime {
            get {
                return ResourceManager.GetString("EndTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End time description.
        /// </summary>
        public static string EndTimeDescription {
            get {
                return ResourceManager.GetString("EndTimeDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End time less or equal to start time.
        /// </summary>
        public static string EndTimeLessOrEqualToStartTime {
            get {
                return ResourceManager.GetString("EndTimeLessOrEqualToStartTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter data provider details.
        /// </summary>
        public static string EnterDataProviderDetails {
            get {
                return ResourceManager.GetString("EnterDataProviderDetails");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Equity.
        /// </summary>
        public static string Equity {
            get {
                return ResourceManager.GetString("Equity");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error import title.
        /// </summary>
        public static string ErrorImportTitle {
            get {
                return ResourceManager.GetString("ErrorImportTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error on creation.
        /// </summary>
        public static string ErrorOnCreation {
            get {
                return ResourceManager.GetString("ErrorOnCreation");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed execution high count.
        /// </summary>
        public static string ExceedExecutionHighCount {
            get {
                return ResourceManager.GetString("ExceedExecutionHighCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed execution high count over timeout.
        /// </summary>
        public static string ExceedExecutionHighCountOverTimeout {
            get {
                return ResourceManager.GetString("ExceedExecutionHighCountOverTimeout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed high count.
        /// </summary>
        public static string ExceedHighCount {
            get {
                return ResourceManager.GetString("ExceedHighCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed max count.
        /// </summary>
        public static string ExceedMaxCount {
            get {
                return ResourceManager.GetString("ExceedMaxCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed min execution count.
        /// </summary>
        public static string ExceedMinExecutionCount {
            get {
                return ResourceManager.GetString("ExceedMinExecutionCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed no timeout.
        /// </summary>
        public static string ExceedNoTimeout {
            get {
                return ResourceManager.GetString("ExceedNoTimeout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed order bulk canceling.
        /// </summary>
        public static string ExceedOrderBulkCanceling {
            get {
                return ResourceManager.GetString("ExceedOrderBulkCanceling");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed order bulk creating.
        /// </summary>
        public static string ExceedOrderBulkCreating {
            get {
                return ResourceManager.GetString("ExceedOrderBulkCreating");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed order canceling.
        /// </summary>
        public static string ExceedOrderCanceling {
            get {
                return ResourceManager.GetString("ExceedOrderCanceling");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed order creating.
        /// </summary>
        public static string ExceedOrderCreating {
            get {
                return ResourceManager.GetString("ExceedOrderCreating");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exceed sync request.
        /// </summary>
        public static string ExceedSyncRequest {
            get {
                return ResourceManager.GetString("ExceedSyncRequest");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exception.
        /// </summary>
        public static string Exception {
            get {
                return ResourceManager.GetString("Exception");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exception occure failedtofilterinstruments list.
        /// </summary>
        public static string ExceptionOccureFailedtofilterinstrumentsList {
            get {
                return ResourceManager.GetString("ExceptionOccureFailedtofilterinstrumentsList");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exchange.
        /// </summary>
        public static string Exchange {
            get {
                return ResourceManager.GetString("Exchange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exchange code alredy exists.
        /// </summary>
        public static string ExchangeCodeAlredyExists {
            get {
                return ResourceManager.GetString("ExchangeCodeAlredyExists");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exchange code alredy not exists.
        /// </summary>
        public static string ExchangeCodeAlredyNotExists {
            get {
                return ResourceManager.GetString("ExchangeCodeAlredyNotExists");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exchange ID.
        /// </summary>
        public static string ExchangeID {
            get {
                return ResourceManager.GetString("ExchangeID");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exchanges settings.
        /// </summary>
        public static string ExchangesSettings {
            get {
                return ResourceManager.GetString("ExchangesSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Executions.
        /// </summary>
        public static string Executions {
            get {
                return ResourceManager.GetString("Executions");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expired.
        /// </summary>
        public static string Expired {
            get {
                return ResourceManager.GetString("Expired");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export grid filter.
        /// </summary>
        public static string ExportGridFilter {
            get {
                return ResourceManager.GetString("ExportGridFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export title.
        /// </summary>
        public static string ExportTitle {
            get {
                return ResourceManager.GetString("ExportTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export to file menu.
        /// </summary>
        public static string ExportToFileMenu {
            get {
                return ResourceManager.GetString("ExportToFileMenu");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend.
        /// </summary>
        public static string Extend {
            get {
                return ResourceManager.GetString("Extend");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend lines.
        /// </summary>
        public static string ExtendLines {
            get {
                return ResourceManager.GetString("ExtendLines");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend lines left.
        /// </summary>
        public static string ExtendLinesLeft {
            get {
                return ResourceManager.GetString("ExtendLinesLeft");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend lines right.
        /// </summary>
        public static string ExtendLinesRight {
            get {
                return ResourceManager.GetString("ExtendLinesRight");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend lines till start of next profile.
        /// </summary>
        public static string ExtendLinesTillStartOfNextProfile {
            get {
                return ResourceManager.GetString("ExtendLinesTillStartOfNextProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend maximum level.
        /// </summary>
        public static string ExtendMaximumLevel {
            get {
                return ResourceManager.GetString("ExtendMaximumLevel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend over sub charts.
        /// </summary>
        public static string ExtendOverSubCharts {
            get {
                return ResourceManager.GetString("ExtendOverSubCharts");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend poc.
        /// </summary>
        public static string ExtendPoc {
            get {
                return ResourceManager.GetString("ExtendPoc");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend price line.
        /// </summary>
        public static string ExtendPriceLine {
            get {
                return ResourceManager.GetString("ExtendPriceLine");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extend value area.
        /// </summary>
        public static string ExtendValueArea {
            get {
                return ResourceManager.GetString("ExtendValueArea");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to External chart.
        /// </summary>
        public static string ExternalChart {
            get {
                return ResourceManager.GetString("ExternalChart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to External chart description.
        /// </summary>
        public static string ExternalChartDescription {
            get {
                return ResourceManager.GetString("ExternalChartDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to External period.
        /// </summary>
        public static string ExternalPeriod {
            get {
                return ResourceManager.GetString("ExternalPeriod");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ext poc.
        /// </summary>
        public static string ExtPoc {
            get {
                return ResourceManager.GetString("ExtPoc");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ext val area.
        /// </summary>
        public static string ExtValArea {
            get {
                return ResourceManager.GetString("ExtValArea");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed change isolated margin message.
        /// </summary>
        public static string FailedChangeIsolatedMarginMessage {
            get {
                return ResourceManager.GetString("FailedChangeIsolatedMarginMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed change margin type message.
        /// </summary>
        public static string FailedChangeMarginTypeMessage {
            get {
                return ResourceManager.GetString("FailedChangeMarginTypeMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed convert currency to text.
        /// </summary>
        public static string FailedConvertCurrencyToText {
            get {
                return ResourceManager.GetString("FailedConvertCurrencyToText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed initialize database.
        /// </summary>
        public static string FailedInitializeDatabase {
            get {
                return ResourceManager.GetString("FailedInitializeDatabase");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed initialize platform.
        /// </summary>
        public static string FailedInitializePlatform {
            get {
                return ResourceManager.GetString("FailedInitializePlatform");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed load history data message.
        /// </summary>
        public static string FailedLoadHistoryDataMessage {
            get {
                return ResourceManager.GetString("FailedLoadHistoryDataMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed load modules data message.
        /// </summary>
        public static string FailedLoadModulesDataMessage {
            get {
                return ResourceManager.GetString("FailedLoadModulesDataMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed load platform.
        /// </summary>
        public static string FailedLoadPlatform {
            get {
                return ResourceManager.GetString("FailedLoadPlatform");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed load platform with workspace.
        /// </summary>
        public static string FailedLoadPlatformWithWorkspace {
            get {
                return ResourceManager.GetString("FailedLoadPlatformWithWorkspace");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed replay continue message.
        /// </summary>
        public static string FailedReplayContinueMessage {
            get {
                return ResourceManager.GetString("FailedReplayContinueMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed start replay message.
        /// </summary>
        public static string FailedStartReplayMessage {
            get {
                return ResourceManager.GetString("FailedStartReplayMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed stop replay message.
        /// </summary>
        public static string FailedStopReplayMessage {
            get {
                return ResourceManager.GetString("FailedStopReplayMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to cancel order.
        /// </summary>
        public static string FailedToCancelOrder {
            get {
                return ResourceManager.GetString("FailedToCancelOrder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to connect.
        /// </summary>
        public static string FailedToConnect {
            get {
                return ResourceManager.GetString("FailedToConnect");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to modify order.
        /// </summary>
        public static string FailedToModifyOrder {
            get {
                return ResourceManager.GetString("FailedToModifyOrder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to register order.
        /// </summary>
        public static string FailedToRegisterOrder {
            get {
                return ResourceManager.GetString("FailedToRegisterOrder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed try connect.
        /// </summary>
        public static string FailedTryConnect {
            get {
                return ResourceManager.GetString("FailedTryConnect");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fatal.
        /// </summary>
        public static string Fatal {
            get {
                return ResourceManager.GetString("Fatal");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to F button tooltip.
        /// </summary>
        public static string FButtonTooltip {
            get {
                return ResourceManager.GetString("FButtonTooltip");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fee close.
        /// </summary>
        public static string FeeClose {
            get {
                return ResourceManager.GetString("FeeClose");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fee open.
        /// </summary>
        public static string FeeOpen {
            get {
                return ResourceManager.GetString("FeeOpen");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fibo expansions.
        /// </summary>
        public static string FiboExpansions {
            get {
                return ResourceManager.GetString("FiboExpansions");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fibonacci extensions.
        /// </summary>
        public static string FibonacciExtensions {
            get {
                return ResourceManager.GetString("FibonacciExtensions");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fibonacci fans.
        /// </summary>
        public static string FibonacciFans {
            get {
                return ResourceManager.GetString("FibonacciFans");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fibonacci retracements.
        /// </summary>
        public static string FibonacciRetracements {
            get {
                return ResourceManager.GetString("FibonacciRetracements");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fibo reverse.
        /// </summary>
        public static string FiboReverse {
            get {
                return ResourceManager.GetString("FiboReverse");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fill type.
        /// </summary>
        public static string FillType {
            get {
                return ResourceManager.GetString("FillType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter.
        /// </summary>
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter 1.
        /// </summary>
        public static string Filter1 {
            get {
                return ResourceManager.GetString("Filter1");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter 2.
        /// </summary>
        public static string Filter2 {
            get {
                return ResourceManager.GetString("Filter2");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter 31.
        /// </summary>
        public static string Filter31 {
            get {
                return ResourceManager.GetString("Filter31");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter 4.
        /// </summary>
        public static string Filter4 {
            get {
                return ResourceManager.GetString("Filter4");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter 5.
        /// </summary>
        public static string Filter5 {
            get {
                return ResourceManager.GetString("Filter5");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filters.
        /// </summary>
        public static string Filters {
            get {
                return ResourceManager.GetString("Filters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filters description.
        /// </summary>
        public static string FiltersDescription {
            get {
                return ResourceManager.GetString("FiltersDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filters title.
        /// </summary>
        public static string FiltersTitle {
            get {
                return ResourceManager.GetString("FiltersTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter type.
        /// </summary>
        public static string FilterType {
            get {
                return ResourceManager.GetString("FilterType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filtration mode.
        /// </summary>
        public static string FiltrationMode {
            get {
                return ResourceManager.GetString("FiltrationMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Finish rate text.
        /// </summary>
        public static string FinishRateText {
            get {
                return ResourceManager.GetString("FinishRateText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to First day of week.
        /// </summary>
        public static string FirstDayOfWeek {
            get {
                return ResourceManager.GetString("FirstDayOfWeek");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to First dev.
        /// </summary>
        public static string FirstDev {
            get {
                return ResourceManager.GetString("FirstDev");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to First name is required error.
        /// </summary>
        public static string FirstNameIsRequiredError {
            get {
                return ResourceManager.GetString("FirstNameIsRequiredError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to First name must be latin error.
        /// </summary>
        public static string FirstNameMustBeLatinError {
            get {
                return ResourceManager.GetString("FirstNameMustBeLatinError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed market profile.
        /// </summary>
        public static string FixedMarketProfile {
            get {
                return ResourceManager.GetString("FixedMarketProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fixed sizes.
        /// </summary>
        public static string FixedSizes {
            get {
                return ResourceManager.GetString("FixedSizes");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Flash period.
        /// </summary>
        public static string FlashPeriod {
            get {
                return ResourceManager.GetString("FlashPeriod");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Flash settings.
        /// </summary>
        public static string FlashSettings {
            get {
                return ResourceManager.GetString("FlashSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Flat color.
        /// </summary>
        public static string FlatColor {
            get {
                return ResourceManager.GetString("FlatColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Flatten.
        /// </summary>
        public static string Flatten {
            get {
                return ResourceManager.GetString("Flatten");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to FOK description.
        /// </summary>
        public static string FOKDescription {
            get {
                return ResourceManager.GetString("FOKDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Font.
        /// </summary>
        public static string Font {
            get {
                return ResourceManager.GetString("Font");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Font bold.
        /// </summary>
        public static string FontBold {
            get {
                return ResourceManager.GetString("FontBold");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Font bold italic.
        /// </summary>
        public static string FontBoldItalic {
            get {
                return ResourceManager.GetString("FontBoldItalic");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Font color.
        /// </summary>
        public static string FontColor {
            get {
                return ResourceManager.GetString("FontColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Font cyrilic.
        /// </summary>
        public static string FontCyrilic {
            get {
                return ResourceManager.GetString("FontCyrilic");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Font english.
        /// </summary>
        public static string FontEnglish {
            get {
                return ResourceManager.GetString("FontEnglish");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Font italic.
        /// </summary>
        public static string FontItalic {
            get {
                return ResourceManager.GetString("FontItalic");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Font normal.
        /// </summary>
        public static string FontNormal {
            get {
                return ResourceManager.GetString("FontNormal");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Font size.
        /// </summary>
        public static string FontSize {
            get {
                return ResourceManager.GetString("FontSize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Forex.
        /// </summary>
        public static string Forex {
            get {
                return ResourceManager.GetString("Forex");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Forts DOM depth.
        /// </summary>
        public static string FortsDOMDepth {
            get {
                return ResourceManager.GetString("FortsDOMDepth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Free.
        /// </summary>
        public static string Free {
            get {
                return ResourceManager.GetString("Free");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Friday.
        /// </summary>
        public static string Friday {
            get {
                return ResourceManager.GetString("Friday");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to From date greater to data message.
        /// </summary>
        public static string FromDateGreaterToDataMessage {
            get {
                return ResourceManager.GetString("FromDateGreaterToDataMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Full lines.
        /// </summary>
        public static string FullLines {
            get {
                return ResourceManager.GetString("FullLines");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Full row.
        /// </summary>
        public static string FullRow {
            get {
                return ResourceManager.GetString("FullRow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fullscreen mode.
        /// </summary>
        public static string FullscreenMode {
            get {
                return ResourceManager.GetString("FullscreenMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Futures.
        /// </summary>
        public static string Futures {
            get {
                return ResourceManager.GetString("Futures");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Futures average price type.
        /// </summary>
        public static string FuturesAveragePriceType {
            get {
                return ResourceManager.GetString("FuturesAveragePriceType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Futures opened pnl type.
        /// </summary>
        public static string FuturesOpenedPnlType {
            get {
                return ResourceManager.GetString("FuturesOpenedPnlType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Futures trading.
        /// </summary>
        public static string FuturesTrading {
            get {
                return ResourceManager.GetString("FuturesTrading");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to General columns group.
        /// </summary>
        public static string GeneralColumnsGroup {
            get {
                return ResourceManager.GetString("GeneralColumnsGroup");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Global hor line.
        /// </summary>
        public static string GlobalHorLine {
            get {
                return ResourceManager.GetString("GlobalHorLine");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Global hot keys.
        /// </summary>
        public static string GlobalHotKeys {
            get {
                return ResourceManager.GetString("GlobalHotKeys");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gradient.
        /// </summary>
        public static string Gradient {
            get {
                return ResourceManager.GetString("Gradient");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gradient description.
        /// </summary>
        public static string GradientDescription {
            get {
                return ResourceManager.GetString("GradientDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Great.
        /// </summary>
        public static string Great {
            get {
                return ResourceManager.GetString("Great");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Grid.
        /// </summary>
        public static string Grid {
            get {
                return ResourceManager.GetString("Grid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Grid color.
        /// </summary>
        public static string GridColor {
            get {
                return ResourceManager.GetString("GridColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Grid layout version upgrade info.
        /// </summary>
        public static string GridLayoutVersionUpgradeInfo {
            get {
                return ResourceManager.GetString("GridLayoutVersionUpgradeInfo");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Grid time format.
        /// </summary>
        public static string GridTimeFormat {
            get {
                return ResourceManager.GetString("GridTimeFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to GTC description.
        /// </summary>
        public static string GTCDescription {
            get {
                return ResourceManager.GetString("GTCDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Has changed indicators.
        /// </summary>
        public static string HasChangedIndicators {
            get {
                return ResourceManager.GetString("HasChangedIndicators");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Has changed strategies.
        /// </summary>
        public static string HasChangedStrategies {
            get {
                return ResourceManager.GetString("HasChangedStrategies");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Has hidden settings files message.
        /// </summary>
        public static string HasHiddenSettingsFilesMessage {
            get {
                return ResourceManager.GetString("HasHiddenSettingsFilesMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Has invalid characters for name error.
        /// </summary>
        public static string HasInvalidCharactersForNameError {
            get {
                return ResourceManager.GetString("HasInvalidCharactersForNameError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Has not fixed problems message.
        /// </summary>
        public static string HasNotFixedProblemsMessage {
            get {
                return ResourceManager.GetString("HasNotFixedProblemsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Has timed out.
        /// </summary>
        public static string HasTimedOut {
            get {
                return ResourceManager.GetString("HasTimedOut");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Header.
        /// </summary>
        public static string Header {
            get {
                return ResourceManager.GetString("Header");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Header color.
        /// </summary>
        public static string HeaderColor {
            get {
                return ResourceManager.GetString("HeaderColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Header text color.
        /// </summary>
        public static string HeaderTextColor {
            get {
                return ResourceManager.GetString("HeaderTextColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Heatmap.
        /// </summary>
        public static string Heatmap {
            get {
                return ResourceManager.GetString("Heatmap");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Heatmap delta.
        /// </summary>
        public static string HeatmapDelta {
            get {
                return ResourceManager.GetString("HeatmapDelta");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Heatmap trades.
        /// </summary>
        public static string HeatmapTrades {
            get {
                return ResourceManager.GetString("HeatmapTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Heatmap type.
        /// </summary>
        public static string HeatmapType {
            get {
                return ResourceManager.GetString("HeatmapType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Heatmap type desctiption.
        /// </summary>
        public static string HeatmapTypeDesctiption {
            get {
                return ResourceManager.GetString("HeatmapTypeDesctiption");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Heatmap volume.
        /// </summary>
        public static string HeatmapVolume {
            get {
                return ResourceManager.GetString("HeatmapVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to HHMMSS.
        /// </summary>
        public static string HHMMSS {
            get {
                return ResourceManager.GetString("HHMMSS");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to HHMMSSPM.
        /// </summary>
        public static string HHMMSSPM {
            get {
                return ResourceManager.GetString("HHMMSSPM");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hidden.
        /// </summary>
        public static string Hidden {
            get {
                return ResourceManager.GetString("Hidden");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide.
        /// </summary>
        public static string Hide {
            get {
                return ResourceManager.GetString("Hide");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide all.
        /// </summary>
        public static string HideAll {
            get {
                return ResourceManager.GetString("HideAll");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide clusters pannel.
        /// </summary>
        public static string HideClustersPannel {
            get {
                return ResourceManager.GetString("HideClustersPannel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide filtered trades.
        /// </summary>
        public static string HideFilteredTrades {
            get {
                return ResourceManager.GetString("HideFilteredTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide price.
        /// </summary>
        public static string HidePrice {
            get {
                return ResourceManager.GetString("HidePrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide price axis.
        /// </summary>
        public static string HidePriceAxis {
            get {
                return ResourceManager.GetString("HidePriceAxis");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide text.
        /// </summary>
        public static string HideText {
            get {
                return ResourceManager.GetString("HideText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Highlight closes.
        /// </summary>
        public static string HighlightCloses {
            get {
                return ResourceManager.GetString("HighlightCloses");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to High light full row.
        /// </summary>
        public static string HighLightFullRow {
            get {
                return ResourceManager.GetString("HighLightFullRow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Highlight opens.
        /// </summary>
        public static string HighlightOpens {
            get {
                return ResourceManager.GetString("HighlightOpens");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Highlights close color.
        /// </summary>
        public static string HighlightsCloseColor {
            get {
                return ResourceManager.GetString("HighlightsCloseColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Highlights open color.
        /// </summary>
        public static string HighlightsOpenColor {
            get {
                return ResourceManager.GetString("HighlightsOpenColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Highlight X.
        /// </summary>
        public static string HighlightX {
            get {
                return ResourceManager.GetString("HighlightX");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Highlight Y.
        /// </summary>
        public static string HighlightY {
            get {
                return ResourceManager.GetString("HighlightY");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to High low.
        /// </summary>
        public static string HighLow {
            get {
                return ResourceManager.GetString("HighLow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to High low color.
        /// </summary>
        public static string HighLowColor {
            get {
                return ResourceManager.GetString("HighLowColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Histogram.
        /// </summary>
        public static string Histogram {
            get {
                return ResourceManager.GetString("Histogram");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Histogram color.
        /// </summary>
        public static string HistogramColor {
            get {
                return ResourceManager.GetString("HistogramColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Histogram direction.
        /// </summary>
        public static string HistogramDirection {
            get {
                return ResourceManager.GetString("HistogramDirection");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Histogram interval.
        /// </summary>
        public static string HistogramInterval {
            get {
                return ResourceManager.GetString("HistogramInterval");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Histogram lines color.
        /// </summary>
        public static string HistogramLinesColor {
            get {
                return ResourceManager.GetString("HistogramLinesColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Histogramm type.
        /// </summary>
        public static string HistogrammType {
            get {
                return ResourceManager.GetString("HistogrammType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Histogram size.
        /// </summary>
        public static string HistogramSize {
            get {
                return ResourceManager.GetString("HistogramSize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Histograms parameters.
        /// </summary>
        public static string HistogramsParameters {
            get {
                return ResourceManager.GetString("HistogramsParameters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hist text color.
        /// </summary>
        public static string HistTextColor {
            get {
                return ResourceManager.GetString("HistTextColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Horizontal line.
        /// </summary>
        public static string HorizontalLine {
            get {
                return ResourceManager.GetString("HorizontalLine");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Horizontal ray.
        /// </summary>
        public static string HorizontalRay {
            get {
                return ResourceManager.GetString("HorizontalRay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hot key.
        /// </summary>
        public static string HotKey {
            get {
                return ResourceManager.GetString("HotKey");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hot key already used format.
        /// </summary>
        public static string HotKeyAlreadyUsedFormat {
            get {
                return ResourceManager.GetString("HotKeyAlreadyUsedFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hotkeys.
        /// </summary>
        public static string Hotkeys {
            get {
                return ResourceManager.GetString("Hotkeys");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hot keys settings title.
        /// </summary>
        public static string HotKeysSettingsTitle {
            get {
                return ResourceManager.GetString("HotKeysSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hourly.
        /// </summary>
        public static string Hourly {
            get {
                return ResourceManager.GetString("Hourly");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Icon close.
        /// </summary>
        public static string Icon_Close {
            get {
                return ResourceManager.GetString("Icon_Close");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ignore zero values.
        /// </summary>
        public static string IgnoreZeroValues {
            get {
                return ResourceManager.GetString("IgnoreZeroValues");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Imbalance difference.
        /// </summary>
        public static string ImbalanceDifference {
            get {
                return ResourceManager.GetString("ImbalanceDifference");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Imbalance rate.
        /// </summary>
        public static string ImbalanceRate {
            get {
                return ResourceManager.GetString("ImbalanceRate");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import.
        /// </summary>
        public static string Import {
            get {
                return ResourceManager.GetString("Import");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Importing workspace caption.
        /// </summary>
        public static string ImportingWorkspaceCaption {
            get {
                return ResourceManager.GetString("ImportingWorkspaceCaption");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import long load workspace message.
        /// </summary>
        public static string ImportLongLoadWorkspaceMessage {
            get {
                return ResourceManager.GetString("ImportLongLoadWorkspaceMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import old statistics.
        /// </summary>
        public static string ImportOldStatistics {
            get {
                return ResourceManager.GetString("ImportOldStatistics");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import old statistics error.
        /// </summary>
        public static string ImportOldStatisticsError {
            get {
                return ResourceManager.GetString("ImportOldStatisticsError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import old statistics question.
        /// </summary>
        public static string ImportOldStatisticsQuestion {
            get {
                return ResourceManager.GetString("ImportOldStatisticsQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Impossible change margin type message.
        /// </summary>
        public static string ImpossibleChangeMarginTypeMessage {
            get {
                return ResourceManager.GetString("ImpossibleChangeMarginTypeMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Impossible to reduce leverage.
        /// </summary>
        public static string ImpossibleToReduceLeverage {
            get {
                return ResourceManager.GetString("ImpossibleToReduceLeverage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Improved comment start text.
        /// </summary>
        public static string ImprovedCommentStartText {
            get {
                return ResourceManager.GetString("ImprovedCommentStartText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Indicators.
        /// </summary>
        public static string Indicators {
            get {
                return ResourceManager.GetString("Indicators");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Indicator separator.
        /// </summary>
        public static string IndicatorSeparator {
            get {
                return ResourceManager.GetString("IndicatorSeparator");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Indicator source title.
        /// </summary>
        public static string IndicatorSourceTitle {
            get {
                return ResourceManager.GetString("IndicatorSourceTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ind on top.
        /// </summary>
        public static string IndOnTop {
            get {
                return ResourceManager.GetString("IndOnTop");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Info.
        /// </summary>
        public static string Info {
            get {
                return ResourceManager.GetString("Info");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inherit.
        /// </summary>
        public static string Inherit {
            get {
                return ResourceManager.GetString("Inherit");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initial balance.
        /// </summary>
        public static string InitialBalance {
            get {
                return ResourceManager.GetString("InitialBalance");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initial balance range.
        /// </summary>
        public static string InitialBalanceRange {
            get {
                return ResourceManager.GetString("InitialBalanceRange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initial balance start period.
        /// </summary>
        public static string InitialBalanceStartPeriod {
            get {
                return ResourceManager.GetString("InitialBalanceStartPeriod");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initial balance start period description.
        /// </summary>
        public static string InitialBalanceStartPeriodDescription {
            get {
                return ResourceManager.GetString("InitialBalanceStartPeriodDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initialization.
        /// </summary>
        public static string Initialization {
            get {
                return ResourceManager.GetString("Initialization");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initial margin column.
        /// </summary>
        public static string InitialMarginColumn {
            get {
                return ResourceManager.GetString("InitialMarginColumn");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In milliseconds.
        /// </summary>
        public static string InMilliseconds {
            get {
                return ResourceManager.GetString("InMilliseconds");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Input type.
        /// </summary>
        public static string InputType {
            get {
                return ResourceManager.GetString("InputType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In replay active mode.
        /// </summary>
        public static string InReplayActiveMode {
            get {
                return ResourceManager.GetString("InReplayActiveMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In replay mode.
        /// </summary>
        public static string InReplayMode {
            get {
                return ResourceManager.GetString("InReplayMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In replay paused mode.
        /// </summary>
        public static string InReplayPausedMode {
            get {
                return ResourceManager.GetString("InReplayPausedMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In seconds.
        /// </summary>
        public static string InSeconds {
            get {
                return ResourceManager.GetString("InSeconds");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Instructions format.
        /// </summary>
        public static string InstructionsFormat {
            get {
                return ResourceManager.GetString("InstructionsFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Instruction uri.
        /// </summary>
        public static string InstructionUri {
            get {
                return ResourceManager.GetString("InstructionUri");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Instrument.
        /// </summary>
        public static string Instrument {
            get {
                return ResourceManager.GetString("Instrument");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Instrument already watching.
        /// </summary>
        public static string InstrumentAlreadyWatching {
            get {
                return ResourceManager.GetString("InstrumentAlreadyWatching");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Instrument license expired.
        /// </summary>
        public static string InstrumentLicenseExpired {
            get {
                return ResourceManager.GetString("InstrumentLicenseExpired");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Instrument profiles.
        /// </summary>
        public static string InstrumentProfiles {
            get {
                return ResourceManager.GetString("InstrumentProfiles");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Instruments not selected.
        /// </summary>
        public static string InstrumentsNotSelected {
            get {
                return ResourceManager.GetString("InstrumentsNotSelected");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Internal router.
        /// </summary>
        public static string InternalRouter {
            get {
                return ResourceManager.GetString("InternalRouter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Internet exception.
        /// </summary>
        public static string InternetException {
            get {
                return ResourceManager.GetString("InternetException");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Interval.
        /// </summary>
        public static string Interval {
            get {
                return ResourceManager.GetString("Interval");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intervalinminutes.
        /// </summary>
        public static string Intervalinminutes {
            get {
                return ResourceManager.GetString("Intervalinminutes");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to IOC description.
        /// </summary>
        public static string IOCDescription {
            get {
                return ResourceManager.GetString("IOCDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is.
        /// </summary>
        public static string Is {
            get {
                return ResourceManager.GetString("Is");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is set.
        /// </summary>
        public static string IsSet {
            get {
                return ResourceManager.GetString("IsSet");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Journal.
        /// </summary>
        public static string Journal {
            get {
                return ResourceManager.GetString("Journal");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Keep selected objects.
        /// </summary>
        public static string KeepSelectedObjects {
            get {
                return ResourceManager.GetString("KeepSelectedObjects");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Key event.
        /// </summary>
        public static string KeyEvent {
            get {
                return ResourceManager.GetString("KeyEvent");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Label.
        /// </summary>
        public static string Label {
            get {
                return ResourceManager.GetString("Label");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Label description.
        /// </summary>
        public static string LabelDescription {
            get {
                return ResourceManager.GetString("LabelDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Labels color.
        /// </summary>
        public static string LabelsColor {
            get {
                return ResourceManager.GetString("LabelsColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to en-US.
        /// </summary>
        public static string Lang {
            get {
                return ResourceManager.GetString("Lang");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lan network gate.
        /// </summary>
        public static string LanNetworkGate {
            get {
                return ResourceManager.GetString("LanNetworkGate");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last day.
        /// </summary>
        public static string LastDay {
            get {
                return ResourceManager.GetString("LastDay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last day value.
        /// </summary>
        public static string LastDayValue {
            get {
                return ResourceManager.GetString("LastDayValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last month.
        /// </summary>
        public static string LastMonth {
            get {
                return ResourceManager.GetString("LastMonth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last month value.
        /// </summary>
        public static string LastMonthValue {
            get {
                return ResourceManager.GetString("LastMonthValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last name is required error.
        /// </summary>
        public static string LastNameIsRequiredError {
            get {
                return ResourceManager.GetString("LastNameIsRequiredError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last name must be latin error.
        /// </summary>
        public static string LastNameMustBeLatinError {
            get {
                return ResourceManager.GetString("LastNameMustBeLatinError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last report time.
        /// </summary>
        public static string LastReportTime {
            get {
                return ResourceManager.GetString("LastReportTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last trade.
        /// </summary>
        public static string LastTrade {
            get {
                return ResourceManager.GetString("LastTrade");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last trade color.
        /// </summary>
        public static string LastTradeColor {
            get {
                return ResourceManager.GetString("LastTradeColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last week.
        /// </summary>
        public static string LastWeek {
            get {
                return ResourceManager.GetString("LastWeek");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last week value.
        /// </summary>
        public static string LastWeekValue {
            get {
                return ResourceManager.GetString("LastWeekValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Latest message.
        /// </summary>
        public static string LatestMessage {
            get {
                return ResourceManager.GetString("LatestMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Latest message ending.
        /// </summary>
        public static string LatestMessageEnding {
            get {
                return ResourceManager.GetString("LatestMessageEnding");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Layout column.
        /// </summary>
        public static string LayoutColumn {
            get {
                return ResourceManager.GetString("LayoutColumn");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Layout file filter.
        /// </summary>
        public static string LayoutFileFilter {
            get {
                return ResourceManager.GetString("LayoutFileFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Layouts list button.
        /// </summary>
        public static string LayoutsListButton {
            get {
                return ResourceManager.GetString("LayoutsListButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Layouts list title.
        /// </summary>
        public static string LayoutsListTitle {
            get {
                return ResourceManager.GetString("LayoutsListTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Layouts menu.
        /// </summary>
        public static string LayoutsMenu {
            get {
                return ResourceManager.GetString("LayoutsMenu");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Layouts settings title.
        /// </summary>
        public static string LayoutsSettingsTitle {
            get {
                return ResourceManager.GetString("LayoutsSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to L buy R sell.
        /// </summary>
        public static string LBuyRSell {
            get {
                return ResourceManager.GetString("LBuyRSell");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        public static string Left {
            get {
                return ResourceManager.GetString("Left");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Left price label.
        /// </summary>
        public static string LeftPriceLabel {
            get {
                return ResourceManager.GetString("LeftPriceLabel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Left to right.
        /// </summary>
        public static string LeftToRight {
            get {
                return ResourceManager.GetString("LeftToRight");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Legend.
        /// </summary>
        public static string Legend {
            get {
                return ResourceManager.GetString("Legend");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 1 category.
        /// </summary>
        public static string Level1Category {
            get {
                return ResourceManager.GetString("Level1Category");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 01.
        /// </summary>
        public static string Level_01 {
            get {
                return ResourceManager.GetString("Level_01");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 02.
        /// </summary>
        public static string Level_02 {
            get {
                return ResourceManager.GetString("Level_02");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 03.
        /// </summary>
        public static string Level_03 {
            get {
                return ResourceManager.GetString("Level_03");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 04.
        /// </summary>
        public static string Level_04 {
            get {
                return ResourceManager.GetString("Level_04");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 05.
        /// </summary>
        public static string Level_05 {
            get {
                return ResourceManager.GetString("Level_05");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 06.
        /// </summary>
        public static string Level_06 {
            get {
                return ResourceManager.GetString("Level_06");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 07.
        /// </summary>
        public static string Level_07 {
            get {
                return ResourceManager.GetString("Level_07");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 08.
        /// </summary>
        public static string Level_08 {
            get {
                return ResourceManager.GetString("Level_08");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 09.
        /// </summary>
        public static string Level_09 {
            get {
                return ResourceManager.GetString("Level_09");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 10.
        /// </summary>
        public static string Level_10 {
            get {
                return ResourceManager.GetString("Level_10");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 11.
        /// </summary>
        public static string Level_11 {
            get {
                return ResourceManager.GetString("Level_11");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level 12.
        /// </summary>
        public static string Level_12 {
            get {
                return ResourceManager.GetString("Level_12");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Leverage limit description.
        /// </summary>
        public static string LeverageLimitDescription {
            get {
                return ResourceManager.GetString("LeverageLimitDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Leverage refresh.
        /// </summary>
        public static string LeverageRefresh {
            get {
                return ResourceManager.GetString("LeverageRefresh");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License.
        /// </summary>
        public static string License {
            get {
                return ResourceManager.GetString("License");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License information title.
        /// </summary>
        public static string LicenseInformationTitle {
            get {
                return ResourceManager.GetString("LicenseInformationTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to License not support trading.
        /// </summary>
        public static string LicenseNotSupportTrading {
            get {
                return ResourceManager.GetString("LicenseNotSupportTrading");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Like comment start text.
        /// </summary>
        public static string LikeCommentStartText {
            get {
                return ResourceManager.GetString("LikeCommentStartText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Like comment start text 1.
        /// </summary>
        public static string LikeCommentStartText1 {
            get {
                return ResourceManager.GetString("LikeCommentStartText1");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Limit color.
        /// </summary>
        public static string LimitColor {
            get {
                return ResourceManager.GetString("LimitColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Limited connection message.
        /// </summary>
        public static string LimitedConnectionMessage {
            get {
                return ResourceManager.GetString("LimitedConnectionMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Limits.
        /// </summary>
        public static string Limits {
            get {
                return ResourceManager.GetString("Limits");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Limit tracking.
        /// </summary>
        public static string LimitTracking {
            get {
                return ResourceManager.GetString("LimitTracking");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Limit tracking descriptin.
        /// </summary>
        public static string LimitTrackingDescriptin {
            get {
                return ResourceManager.GetString("LimitTrackingDescriptin");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Line.
        /// </summary>
        public static string Line {
            get {
                return ResourceManager.GetString("Line");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Line and area.
        /// </summary>
        public static string LineAndArea {
            get {
                return ResourceManager.GetString("LineAndArea");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Line chart.
        /// </summary>
        public static string LineChart {
            get {
                return ResourceManager.GetString("LineChart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Line chart parameters.
        /// </summary>
        public static string LineChartParameters {
            get {
                return ResourceManager.GetString("LineChartParameters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Line dash style.
        /// </summary>
        public static string LineDashStyle {
            get {
                return ResourceManager.GetString("LineDashStyle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Line pen.
        /// </summary>
        public static string LinePen {
            get {
                return ResourceManager.GetString("LinePen");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lines.
        /// </summary>
        public static string Lines {
            get {
                return ResourceManager.GetString("Lines");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Line width.
        /// </summary>
        public static string LineWidth {
            get {
                return ResourceManager.GetString("LineWidth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Linking to bar.
        /// </summary>
        public static string LinkingToBar {
            get {
                return ResourceManager.GetString("LinkingToBar");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Liquidity map.
        /// </summary>
        public static string LiquidityMap {
            get {
                return ResourceManager.GetString("LiquidityMap");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Liquidity map calbevan.
        /// </summary>
        public static string LiquidityMapCalbevan {
            get {
                return ResourceManager.GetString("LiquidityMapCalbevan");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Liquidity map speed indicator.
        /// </summary>
        public static string LiquidityMapSpeedIndicator {
            get {
                return ResourceManager.GetString("LiquidityMapSpeedIndicator");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Litters.
        /// </summary>
        public static string Litters {
            get {
                return ResourceManager.GetString("Litters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load as is button.
        /// </summary>
        public static string LoadAsIsButton {
            get {
                return ResourceManager.GetString("LoadAsIsButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load default panel paramters message.
        /// </summary>
        public static string LoadDefaultPanelParamtersMessage {
            get {
                return ResourceManager.GetString("LoadDefaultPanelParamtersMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load imported workspace.
        /// </summary>
        public static string LoadImportedWorkspace {
            get {
                return ResourceManager.GetString("LoadImportedWorkspace");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load imported workspace question.
        /// </summary>
        public static string LoadImportedWorkspaceQuestion {
            get {
                return ResourceManager.GetString("LoadImportedWorkspaceQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load in active layout.
        /// </summary>
        public static string LoadInActiveLayout {
            get {
                return ResourceManager.GetString("LoadInActiveLayout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading activating main window.
        /// </summary>
        public static string LoadingActivatingMainWindow {
            get {
                return ResourceManager.GetString("LoadingActivatingMainWindow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading available types.
        /// </summary>
        public static string LoadingAvailableTypes {
            get {
                return ResourceManager.GetString("LoadingAvailableTypes");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading done.
        /// </summary>
        public static string LoadingDone {
            get {
                return ResourceManager.GetString("LoadingDone");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading history.
        /// </summary>
        public static string LoadingHistory {
            get {
                return ResourceManager.GetString("LoadingHistory");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading initializing database.
        /// </summary>
        public static string LoadingInitializingDatabase {
            get {
                return ResourceManager.GetString("LoadingInitializingDatabase");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading initializing instruments.
        /// </summary>
        public static string LoadingInitializingInstruments {
            get {
                return ResourceManager.GetString("LoadingInitializingInstruments");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading initializing main window.
        /// </summary>
        public static string LoadingInitializingMainWindow {
            get {
                return ResourceManager.GetString("LoadingInitializingMainWindow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading initializing main window placement.
        /// </summary>
        public static string LoadingInitializingMainWindowPlacement {
            get {
                return ResourceManager.GetString("LoadingInitializingMainWindowPlacement");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading initializing panels.
        /// </summary>
        public static string LoadingInitializingPanels {
            get {
                return ResourceManager.GetString("LoadingInitializingPanels");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading initializing providers.
        /// </summary>
        public static string LoadingInitializingProviders {
            get {
                return ResourceManager.GetString("LoadingInitializingProviders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading initializing workspace.
        /// </summary>
        public static string LoadingInitializingWorkspace {
            get {
                return ResourceManager.GetString("LoadingInitializingWorkspace");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading modules.
        /// </summary>
        public static string LoadingModules {
            get {
                return ResourceManager.GetString("LoadingModules");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading preparing main window.
        /// </summary>
        public static string LoadingPreparingMainWindow {
            get {
                return ResourceManager.GetString("LoadingPreparingMainWindow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading settings.
        /// </summary>
        public static string LoadingSettings {
            get {
                return ResourceManager.GetString("LoadingSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading workspace.
        /// </summary>
        public static string LoadingWorkspace {
            get {
                return ResourceManager.GetString("LoadingWorkspace");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load in layout.
        /// </summary>
        public static string LoadInLayout {
            get {
                return ResourceManager.GetString("LoadInLayout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load latest workspace item.
        /// </summary>
        public static string LoadLatestWorkspaceItem {
            get {
                return ResourceManager.GetString("LoadLatestWorkspaceItem");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load outside layout.
        /// </summary>
        public static string LoadOutsideLayout {
            get {
                return ResourceManager.GetString("LoadOutsideLayout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load sounds settings defaults question message.
        /// </summary>
        public static string LoadSoundsSettingsDefaultsQuestionMessage {
            get {
                return ResourceManager.GetString("LoadSoundsSettingsDefaultsQuestionMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Local data feed.
        /// </summary>
        public static string LocalDataFeed {
            get {
                return ResourceManager.GetString("LocalDataFeed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Location.
        /// </summary>
        public static string Location {
            get {
                return ResourceManager.GetString("Location");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lock all.
        /// </summary>
        public static string LockAll {
            get {
                return ResourceManager.GetString("LockAll");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lock function by replay.
        /// </summary>
        public static string LockFunctionByReplay {
            get {
                return ResourceManager.GetString("LockFunctionByReplay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lock trading.
        /// </summary>
        public static string LockTrading {
            get {
                return ResourceManager.GetString("LockTrading");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logging is activated.
        /// </summary>
        public static string LoggingIsActivated {
            get {
                return ResourceManager.GetString("LoggingIsActivated");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logging is diactivated.
        /// </summary>
        public static string LoggingIsDiactivated {
            get {
                return ResourceManager.GetString("LoggingIsDiactivated");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login.
        /// </summary>
        public static string Login {
            get {
                return ResourceManager.GetString("Login");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login failed message.
        /// </summary>
        public static string LoginFailedMessage {
            get {
                return ResourceManager.GetString("LoginFailedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log keyboard state formatted.
        /// </summary>
        public static string LogKeyboardStateFormatted {
            get {
                return ResourceManager.GetString("LogKeyboardStateFormatted");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log keys.
        /// </summary>
        public static string LogKeys {
            get {
                return ResourceManager.GetString("LogKeys");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log keys description.
        /// </summary>
        public static string LogKeysDescription {
            get {
                return ResourceManager.GetString("LogKeysDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logs level.
        /// </summary>
        public static string LogsLevel {
            get {
                return ResourceManager.GetString("LogsLevel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logs maximum count.
        /// </summary>
        public static string LogsMaximumCount {
            get {
                return ResourceManager.GetString("LogsMaximumCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logs maximum count description.
        /// </summary>
        public static string LogsMaximumCountDescription {
            get {
                return ResourceManager.GetString("LogsMaximumCountDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logs panel.
        /// </summary>
        public static string LogsPanel {
            get {
                return ResourceManager.GetString("LogsPanel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logs settings title.
        /// </summary>
        public static string LogsSettingsTitle {
            get {
                return ResourceManager.GetString("LogsSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logs store days.
        /// </summary>
        public static string LogsStoreDays {
            get {
                return ResourceManager.GetString("LogsStoreDays");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logs store days description.
        /// </summary>
        public static string LogsStoreDaysDescription {
            get {
                return ResourceManager.GetString("LogsStoreDaysDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loss color.
        /// </summary>
        public static string LossColor {
            get {
                return ResourceManager.GetString("LossColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lot.
        /// </summary>
        public static string Lot {
            get {
                return ResourceManager.GetString("Lot");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lots format.
        /// </summary>
        public static string LotsFormat {
            get {
                return ResourceManager.GetString("LotsFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lower wick.
        /// </summary>
        public static string LowerWick {
            get {
                return ResourceManager.GetString("LowerWick");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to LTQ column.
        /// </summary>
        public static string LTQColumn {
            get {
                return ResourceManager.GetString("LTQColumn");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Magnet sensitivity.
        /// </summary>
        public static string MagnetSensitivity {
            get {
                return ResourceManager.GetString("MagnetSensitivity");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Magnifier mode.
        /// </summary>
        public static string MagnifierMode {
            get {
                return ResourceManager.GetString("MagnifierMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main.
        /// </summary>
        public static string Main {
            get {
                return ResourceManager.GetString("Main");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Main color.
        /// </summary>
        public static string MainColor {
            get {
                return ResourceManager.GetString("MainColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maintenance text.
        /// </summary>
        public static string MaintenanceText {
            get {
                return ResourceManager.GetString("MaintenanceText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Major levels.
        /// </summary>
        public static string MajorLevels {
            get {
                return ResourceManager.GetString("MajorLevels");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Major levels step.
        /// </summary>
        public static string MajorLevelsStep {
            get {
                return ResourceManager.GetString("MajorLevelsStep");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Manage instruments title.
        /// </summary>
        public static string ManageInstrumentsTitle {
            get {
                return ResourceManager.GetString("ManageInstrumentsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Margin column.
        /// </summary>
        public static string MarginColumn {
            get {
                return ResourceManager.GetString("MarginColumn");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Marker letters.
        /// </summary>
        public static string MarkerLetters {
            get {
                return ResourceManager.GetString("MarkerLetters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Market depth heatmap.
        /// </summary>
        public static string MarketDepthHeatmap {
            get {
                return ResourceManager.GetString("MarketDepthHeatmap");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Market depth heatmap description.
        /// </summary>
        public static string MarketDepthHeatmapDescription {
            get {
                return ResourceManager.GetString("MarketDepthHeatmapDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Market profile.
        /// </summary>
        public static string MarketProfile {
            get {
                return ResourceManager.GetString("MarketProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Markets title.
        /// </summary>
        public static string MarketsTitle {
            get {
                return ResourceManager.GetString("MarketsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max candles per chart.
        /// </summary>
        public static string MaxCandlesPerChart {
            get {
                return ResourceManager.GetString("MaxCandlesPerChart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max cumulative volume.
        /// </summary>
        public static string MaxCumulativeVolume {
            get {
                return ResourceManager.GetString("MaxCumulativeVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max database store backups.
        /// </summary>
        public static string MaxDatabaseStoreBackups {
            get {
                return ResourceManager.GetString("MaxDatabaseStoreBackups");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max exceed no timeout.
        /// </summary>
        public static string MaxExceedNoTimeout {
            get {
                return ResourceManager.GetString("MaxExceedNoTimeout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum.
        /// </summary>
        public static string Maximum {
            get {
                return ResourceManager.GetString("Maximum");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum average trade.
        /// </summary>
        public static string MaximumAverageTrade {
            get {
                return ResourceManager.GetString("MaximumAverageTrade");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum count.
        /// </summary>
        public static string MaximumCount {
            get {
                return ResourceManager.GetString("MaximumCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum size.
        /// </summary>
        public static string MaximumSize {
            get {
                return ResourceManager.GetString("MaximumSize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum volume.
        /// </summary>
        public static string MaximumVolume {
            get {
                return ResourceManager.GetString("MaximumVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum volume type.
        /// </summary>
        public static string MaximumVolumeType {
            get {
                return ResourceManager.GetString("MaximumVolumeType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max level.
        /// </summary>
        public static string MaxLevel {
            get {
                return ResourceManager.GetString("MaxLevel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max level color.
        /// </summary>
        public static string MaxLevelColor {
            get {
                return ResourceManager.GetString("MaxLevelColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max level profile.
        /// </summary>
        public static string MaxLevelProfile {
            get {
                return ResourceManager.GetString("MaxLevelProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max print volume.
        /// </summary>
        public static string MaxPrintVolume {
            get {
                return ResourceManager.GetString("MaxPrintVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max replay period error message.
        /// </summary>
        public static string MaxReplayPeriodErrorMessage {
            get {
                return ResourceManager.GetString("MaxReplayPeriodErrorMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max speed color.
        /// </summary>
        public static string MaxSpeedColor {
            get {
                return ResourceManager.GetString("MaxSpeedColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max value.
        /// </summary>
        public static string MaxValue {
            get {
                return ResourceManager.GetString("MaxValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max value color.
        /// </summary>
        public static string MaxValueColor {
            get {
                return ResourceManager.GetString("MaxValueColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max value description.
        /// </summary>
        public static string MaxValueDescription {
            get {
                return ResourceManager.GetString("MaxValueDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max vol.
        /// </summary>
        public static string MaxVol {
            get {
                return ResourceManager.GetString("MaxVol");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max vol color.
        /// </summary>
        public static string MaxVolColor {
            get {
                return ResourceManager.GetString("MaxVolColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max volume.
        /// </summary>
        public static string MaxVolume {
            get {
                return ResourceManager.GetString("MaxVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Median color.
        /// </summary>
        public static string MedianColor {
            get {
                return ResourceManager.GetString("MedianColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Message font.
        /// </summary>
        public static string MessageFont {
            get {
                return ResourceManager.GetString("MessageFont");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Message font description.
        /// </summary>
        public static string MessageFontDescription {
            get {
                return ResourceManager.GetString("MessageFontDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Middle pen.
        /// </summary>
        public static string MiddlePen {
            get {
                return ResourceManager.GetString("MiddlePen");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Min ask.
        /// </summary>
        public static string MinAsk {
            get {
                return ResourceManager.GetString("MinAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Min bid.
        /// </summary>
        public static string MinBid {
            get {
                return ResourceManager.GetString("MinBid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Min cumulative volume.
        /// </summary>
        public static string MinCumulativeVolume {
            get {
                return ResourceManager.GetString("MinCumulativeVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimized mode.
        /// </summary>
        public static string MinimizedMode {
            get {
                return ResourceManager.GetString("MinimizedMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimize values.
        /// </summary>
        public static string MinimizeValues {
            get {
                return ResourceManager.GetString("MinimizeValues");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimize values description.
        /// </summary>
        public static string MinimizeValuesDescription {
            get {
                return ResourceManager.GetString("MinimizeValuesDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum.
        /// </summary>
        public static string Minimum {
            get {
                return ResourceManager.GetString("Minimum");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum average trade.
        /// </summary>
        public static string MinimumAverageTrade {
            get {
                return ResourceManager.GetString("MinimumAverageTrade");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum count.
        /// </summary>
        public static string MinimumCount {
            get {
                return ResourceManager.GetString("MinimumCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum litter width.
        /// </summary>
        public static string MinimumLitterWidth {
            get {
                return ResourceManager.GetString("MinimumLitterWidth");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum size.
        /// </summary>
        public static string MinimumSize {
            get {
                return ResourceManager.GetString("MinimumSize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum trades count.
        /// </summary>
        public static string MinimumTradesCount {
            get {
                return ResourceManager.GetString("MinimumTradesCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum volume value format.
        /// </summary>
        public static string MinimumVolumeValueFormat {
            get {
                return ResourceManager.GetString("MinimumVolumeValueFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minor levels.
        /// </summary>
        public static string MinorLevels {
            get {
                return ResourceManager.GetString("MinorLevels");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minor levels step.
        /// </summary>
        public static string MinorLevelsStep {
            get {
                return ResourceManager.GetString("MinorLevelsStep");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Min print volume.
        /// </summary>
        public static string MinPrintVolume {
            get {
                return ResourceManager.GetString("MinPrintVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Min value.
        /// </summary>
        public static string MinValue {
            get {
                return ResourceManager.GetString("MinValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Min volume.
        /// </summary>
        public static string MinVolume {
            get {
                return ResourceManager.GetString("MinVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to MMSS.
        /// </summary>
        public static string MMSS {
            get {
                return ResourceManager.GetString("MMSS");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mode.
        /// </summary>
        public static string Mode {
            get {
                return ResourceManager.GetString("Mode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modify color.
        /// </summary>
        public static string ModifyColor {
            get {
                return ResourceManager.GetString("ModifyColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modify orders color.
        /// </summary>
        public static string ModifyOrdersColor {
            get {
                return ResourceManager.GetString("ModifyOrdersColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Module hidden.
        /// </summary>
        public static string ModuleHidden {
            get {
                return ResourceManager.GetString("ModuleHidden");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modules.
        /// </summary>
        public static string Modules {
            get {
                return ResourceManager.GetString("Modules");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Module visible.
        /// </summary>
        public static string ModuleVisible {
            get {
                return ResourceManager.GetString("ModuleVisible");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Monday.
        /// </summary>
        public static string Monday {
            get {
                return ResourceManager.GetString("Monday");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Money.
        /// </summary>
        public static string Money {
            get {
                return ResourceManager.GetString("Money");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Monthly.
        /// </summary>
        public static string Monthly {
            get {
                return ResourceManager.GetString("Monthly");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to More.
        /// </summary>
        public static string More {
            get {
                return ResourceManager.GetString("More");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mountain.
        /// </summary>
        public static string Mountain {
            get {
                return ResourceManager.GetString("Mountain");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mountain chart parameters.
        /// </summary>
        public static string MountainChartParameters {
            get {
                return ResourceManager.GetString("MountainChartParameters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mouse.
        /// </summary>
        public static string Mouse {
            get {
                return ResourceManager.GetString("Mouse");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mouse color.
        /// </summary>
        public static string MouseColor {
            get {
                return ResourceManager.GetString("MouseColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mouse over.
        /// </summary>
        public static string MouseOver {
            get {
                return ResourceManager.GetString("MouseOver");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mouse wheel behavior.
        /// </summary>
        public static string MouseWheelBehavior {
            get {
                return ResourceManager.GetString("MouseWheelBehavior");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to My buy orders.
        /// </summary>
        public static string MyBuyOrders {
            get {
                return ResourceManager.GetString("MyBuyOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to My obveno base url.
        /// </summary>
        public static string MyObvenoBaseUrl {
            get {
                return ResourceManager.GetString("MyObvenoBaseUrl");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to My orders.
        /// </summary>
        public static string MyOrders {
            get {
                return ResourceManager.GetString("MyOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to My sell orders.
        /// </summary>
        public static string MySellOrders {
            get {
                return ResourceManager.GetString("MySellOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to My trades.
        /// </summary>
        public static string MyTrades {
            get {
                return ResourceManager.GetString("MyTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to My trades table title.
        /// </summary>
        public static string MyTradesTableTitle {
            get {
                return ResourceManager.GetString("MyTradesTableTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string Name {
            get {
                return ResourceManager.GetString("Name");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name already exists error.
        /// </summary>
        public static string NameAlreadyExistsError {
            get {
                return ResourceManager.GetString("NameAlreadyExistsError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name chars error.
        /// </summary>
        public static string NameCharsError {
            get {
                return ResourceManager.GetString("NameCharsError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name is required error.
        /// </summary>
        public static string NameIsRequiredError {
            get {
                return ResourceManager.GetString("NameIsRequiredError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name length error.
        /// </summary>
        public static string NameLengthError {
            get {
                return ResourceManager.GetString("NameLengthError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name not empty error.
        /// </summary>
        public static string NameNotEmptyError {
            get {
                return ResourceManager.GetString("NameNotEmptyError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name unique error.
        /// </summary>
        public static string NameUniqueError {
            get {
                return ResourceManager.GetString("NameUniqueError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Need equalize.
        /// </summary>
        public static string NeedEqualize {
            get {
                return ResourceManager.GetString("NeedEqualize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Need restart to apply settings.
        /// </summary>
        public static string NeedRestartToApplySettings {
            get {
                return ResourceManager.GetString("NeedRestartToApplySettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Need to round volume question.
        /// </summary>
        public static string NeedToRoundVolumeQuestion {
            get {
                return ResourceManager.GetString("NeedToRoundVolumeQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Negative.
        /// </summary>
        public static string Negative {
            get {
                return ResourceManager.GetString("Negative");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Negativebar color.
        /// </summary>
        public static string NegativebarColor {
            get {
                return ResourceManager.GetString("NegativebarColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Negative delta.
        /// </summary>
        public static string NegativeDelta {
            get {
                return ResourceManager.GetString("NegativeDelta");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Negative pnl.
        /// </summary>
        public static string NegativePnl {
            get {
                return ResourceManager.GetString("NegativePnl");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Negative profit color.
        /// </summary>
        public static string NegativeProfitColor {
            get {
                return ResourceManager.GetString("NegativeProfitColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Neutral.
        /// </summary>
        public static string Neutral {
            get {
                return ResourceManager.GetString("Neutral");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New exchange.
        /// </summary>
        public static string NewExchange {
            get {
                return ResourceManager.GetString("NewExchange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New execution.
        /// </summary>
        public static string NewExecution {
            get {
                return ResourceManager.GetString("NewExecution");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New instrument exchange.
        /// </summary>
        public static string NewInstrumentExchange {
            get {
                return ResourceManager.GetString("NewInstrumentExchange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Newlevel color.
        /// </summary>
        public static string NewlevelColor {
            get {
                return ResourceManager.GetString("NewlevelColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New session line color.
        /// </summary>
        public static string NewSessionLineColor {
            get {
                return ResourceManager.GetString("NewSessionLineColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to News feed defaulst name.
        /// </summary>
        public static string NewsFeedDefaulstName {
            get {
                return ResourceManager.GetString("NewsFeedDefaulstName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to News feed name exits error.
        /// </summary>
        public static string NewsFeedNameExitsError {
            get {
                return ResourceManager.GetString("NewsFeedNameExitsError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to News feeds.
        /// </summary>
        public static string NewsFeeds {
            get {
                return ResourceManager.GetString("NewsFeeds");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to News interval refresh.
        /// </summary>
        public static string NewsIntervalRefresh {
            get {
                return ResourceManager.GetString("NewsIntervalRefresh");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to News interval refresh description.
        /// </summary>
        public static string NewsIntervalRefreshDescription {
            get {
                return ResourceManager.GetString("NewsIntervalRefreshDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to News maximum count.
        /// </summary>
        public static string NewsMaximumCount {
            get {
                return ResourceManager.GetString("NewsMaximumCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to News maximum count description.
        /// </summary>
        public static string NewsMaximumCountDescription {
            get {
                return ResourceManager.GetString("NewsMaximumCountDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to News title.
        /// </summary>
        public static string NewsTitle {
            get {
                return ResourceManager.GetString("NewsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New year url.
        /// </summary>
        public static string NewYearUrl {
            get {
                return ResourceManager.GetString("NewYearUrl");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Next layout.
        /// </summary>
        public static string NextLayout {
            get {
                return ResourceManager.GetString("NextLayout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No added instruments to watchlist by limit.
        /// </summary>
        public static string NoAddedInstrumentsToWatchlistByLimit {
            get {
                return ResourceManager.GetString("NoAddedInstrumentsToWatchlistByLimit");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No button.
        /// </summary>
        public static string NoButton {
            get {
                return ResourceManager.GetString("NoButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No of std dev.
        /// </summary>
        public static string NoOfStdDev {
            get {
                return ResourceManager.GetString("NoOfStdDev");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No open modules in workspace message.
        /// </summary>
        public static string NoOpenModulesInWorkspaceMessage {
            get {
                return ResourceManager.GetString("NoOpenModulesInWorkspaceMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No portfolio for.
        /// </summary>
        public static string NoPortfolioFor {
            get {
                return ResourceManager.GetString("NoPortfolioFor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not available value.
        /// </summary>
        public static string NotAvailableValue {
            get {
                return ResourceManager.GetString("NotAvailableValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notes.
        /// </summary>
        public static string notes {
            get {
                return ResourceManager.GetString("notes");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Note settings title.
        /// </summary>
        public static string NoteSettingsTitle {
            get {
                return ResourceManager.GetString("NoteSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notifier disabled.
        /// </summary>
        public static string NotifierDisabled {
            get {
                return ResourceManager.GetString("NotifierDisabled");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not like comment start text.
        /// </summary>
        public static string NotLikeCommentStartText {
            get {
                return ResourceManager.GetString("NotLikeCommentStartText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not loaded modules.
        /// </summary>
        public static string NotLoadedModules {
            get {
                return ResourceManager.GetString("NotLoadedModules");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not my trades selected.
        /// </summary>
        public static string NotMyTradesSelected {
            get {
                return ResourceManager.GetString("NotMyTradesSelected");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not possible to place order due to incorrect best prices.
        /// </summary>
        public static string NotPossibleToPlaceOrderDueToIncorrectBestPrices {
            get {
                return ResourceManager.GetString("NotPossibleToPlaceOrderDueToIncorrectBestPrices");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not specified.
        /// </summary>
        public static string NotSpecified {
            get {
                return ResourceManager.GetString("NotSpecified");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Object list.
        /// </summary>
        public static string ObjectList {
            get {
                return ResourceManager.GetString("ObjectList");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Obveno sim connector already exists.
        /// </summary>
        public static string ObvenoSimConnectorAlreadyExists {
            get {
                return ResourceManager.GetString("ObvenoSimConnectorAlreadyExists");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Oco orders agreement.
        /// </summary>
        public static string OcoOrdersAgreement {
            get {
                return ResourceManager.GetString("OcoOrdersAgreement");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Offset.
        /// </summary>
        public static string Offset {
            get {
                return ResourceManager.GetString("Offset");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Offset X.
        /// </summary>
        public static string OffsetX {
            get {
                return ResourceManager.GetString("OffsetX");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Offset Y.
        /// </summary>
        public static string OffsetY {
            get {
                return ResourceManager.GetString("OffsetY");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to OF speed interval.
        /// </summary>
        public static string OFSpeedInterval {
            get {
                return ResourceManager.GetString("OFSpeedInterval");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to OK button.
        /// </summary>
        public static string OKButton {
            get {
                return ResourceManager.GetString("OKButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Old workspace filter.
        /// </summary>
        public static string OldWorkspaceFilter {
            get {
                return ResourceManager.GetString("OldWorkspaceFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One click mode.
        /// </summary>
        public static string OneClickMode {
            get {
                return ResourceManager.GetString("OneClickMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only one selection per bar.
        /// </summary>
        public static string OnlyOneSelectionPerBar {
            get {
                return ResourceManager.GetString("OnlyOneSelectionPerBar");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only system trades.
        /// </summary>
        public static string OnlySystemTrades {
            get {
                return ResourceManager.GetString("OnlySystemTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string Open {
            get {
                return ResourceManager.GetString("Open");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opening modules.
        /// </summary>
        public static string OpeningModules {
            get {
                return ResourceManager.GetString("OpeningModules");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opening workspace caption.
        /// </summary>
        public static string OpeningWorkspaceCaption {
            get {
                return ResourceManager.GetString("OpeningWorkspaceCaption");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open interest.
        /// </summary>
        public static string OpenInterest {
            get {
                return ResourceManager.GetString("OpenInterest");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open loss.
        /// </summary>
        public static string OpenLoss {
            get {
                return ResourceManager.GetString("OpenLoss");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Openning workspace may be long loading message.
        /// </summary>
        public static string OpenningWorkspaceMayBeLongLoadingMessage {
            get {
                return ResourceManager.GetString("OpenningWorkspaceMayBeLongLoadingMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open offset.
        /// </summary>
        public static string OpenOffset {
            get {
                return ResourceManager.GetString("OpenOffset");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open orders count format.
        /// </summary>
        public static string OpenOrdersCountFormat {
            get {
                return ResourceManager.GetString("OpenOrdersCountFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open PL.
        /// </summary>
        public static string OpenPL {
            get {
                return ResourceManager.GetString("OpenPL");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open positions count format.
        /// </summary>
        public static string OpenPositionsCountFormat {
            get {
                return ResourceManager.GetString("OpenPositionsCountFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open price.
        /// </summary>
        public static string OpenPrice {
            get {
                return ResourceManager.GetString("OpenPrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open time.
        /// </summary>
        public static string OpenTime {
            get {
                return ResourceManager.GetString("OpenTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open volume.
        /// </summary>
        public static string OpenVolume {
            get {
                return ResourceManager.GetString("OpenVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order book only one security allow.
        /// </summary>
        public static string OrderBook_only_one_security_allow {
            get {
                return ResourceManager.GetString("OrderBook_only_one_security_allow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order canceled sound.
        /// </summary>
        public static string OrderCanceledSound {
            get {
                return ResourceManager.GetString("OrderCanceledSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order cancel failed.
        /// </summary>
        public static string OrderCancelFailed {
            get {
                return ResourceManager.GetString("OrderCancelFailed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order filled sound.
        /// </summary>
        public static string OrderFilledSound {
            get {
                return ResourceManager.GetString("OrderFilledSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order flags.
        /// </summary>
        public static string OrderFlags {
            get {
                return ResourceManager.GetString("OrderFlags");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order modifyed sound.
        /// </summary>
        public static string OrderModifyedSound {
            get {
                return ResourceManager.GetString("OrderModifyedSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order modify error sound.
        /// </summary>
        public static string OrderModifyErrorSound {
            get {
                return ResourceManager.GetString("OrderModifyErrorSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order modify failed.
        /// </summary>
        public static string OrderModifyFailed {
            get {
                return ResourceManager.GetString("OrderModifyFailed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order placed sound.
        /// </summary>
        public static string OrderPlacedSound {
            get {
                return ResourceManager.GetString("OrderPlacedSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order register failed.
        /// </summary>
        public static string OrderRegisterFailed {
            get {
                return ResourceManager.GetString("OrderRegisterFailed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order rejected sound.
        /// </summary>
        public static string OrderRejectedSound {
            get {
                return ResourceManager.GetString("OrderRejectedSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Orders.
        /// </summary>
        public static string Orders {
            get {
                return ResourceManager.GetString("Orders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Orders count.
        /// </summary>
        public static string OrdersCount {
            get {
                return ResourceManager.GetString("OrdersCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order speed interval.
        /// </summary>
        public static string OrderSpeedInterval {
            get {
                return ResourceManager.GetString("OrderSpeedInterval");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order speed interval description.
        /// </summary>
        public static string OrderSpeedIntervalDescription {
            get {
                return ResourceManager.GetString("OrderSpeedIntervalDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Orders table title.
        /// </summary>
        public static string OrdersTableTitle {
            get {
                return ResourceManager.GetString("OrdersTableTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Order states error.
        /// </summary>
        public static string OrderStatesError {
            get {
                return ResourceManager.GetString("OrderStatesError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Os not supported.
        /// </summary>
        public static string OsNotSupported {
            get {
                return ResourceManager.GetString("OsNotSupported");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Other.
        /// </summary>
        public static string Other {
            get {
                return ResourceManager.GetString("Other");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Other parameters.
        /// </summary>
        public static string OtherParameters {
            get {
                return ResourceManager.GetString("OtherParameters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Outdated version message.
        /// </summary>
        public static string OutdatedVersionMessage {
            get {
                return ResourceManager.GetString("OutdatedVersionMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Overwrite workspace message.
        /// </summary>
        public static string OverwriteWorkspaceMessage {
            get {
                return ResourceManager.GetString("OverwriteWorkspaceMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Page down.
        /// </summary>
        public static string PageDown {
            get {
                return ResourceManager.GetString("PageDown");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Page up.
        /// </summary>
        public static string PageUp {
            get {
                return ResourceManager.GetString("PageUp");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paint bars.
        /// </summary>
        public static string PaintBars {
            get {
                return ResourceManager.GetString("PaintBars");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Panel parameter template overwrite message.
        /// </summary>
        public static string PanelParameterTemplateOverwriteMessage {
            get {
                return ResourceManager.GetString("PanelParameterTemplateOverwriteMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Panels without instrument.
        /// </summary>
        public static string PanelsWithoutInstrument {
            get {
                return ResourceManager.GetString("PanelsWithoutInstrument");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Panels without layout.
        /// </summary>
        public static string PanelsWithoutLayout {
            get {
                return ResourceManager.GetString("PanelsWithoutLayout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Panel without instrument.
        /// </summary>
        public static string PanelWithoutInstrument {
            get {
                return ResourceManager.GetString("PanelWithoutInstrument");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Panel without instrument connect connector.
        /// </summary>
        public static string PanelWithoutInstrumentConnectConnector {
            get {
                return ResourceManager.GetString("PanelWithoutInstrumentConnectConnector");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Panel without layout.
        /// </summary>
        public static string PanelWithoutLayout {
            get {
                return ResourceManager.GetString("PanelWithoutLayout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameter old template filter format.
        /// </summary>
        public static string ParameterOldTemplateFilterFormat {
            get {
                return ResourceManager.GetString("ParameterOldTemplateFilterFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameters.
        /// </summary>
        public static string Parameters {
            get {
                return ResourceManager.GetString("Parameters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameter template filter format.
        /// </summary>
        public static string ParameterTemplateFilterFormat {
            get {
                return ResourceManager.GetString("ParameterTemplateFilterFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Passphrase.
        /// </summary>
        public static string Passphrase {
            get {
                return ResourceManager.GetString("Passphrase");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Passwords not match error.
        /// </summary>
        public static string PasswordsNotMatchError {
            get {
                return ResourceManager.GetString("PasswordsNotMatchError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paste.
        /// </summary>
        public static string Paste {
            get {
                return ResourceManager.GetString("Paste");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Percentage.
        /// </summary>
        public static string Percentage {
            get {
                return ResourceManager.GetString("Percentage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Period.
        /// </summary>
        public static string Period {
            get {
                return ResourceManager.GetString("Period");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Permission error title.
        /// </summary>
        public static string PermissionErrorTitle {
            get {
                return ResourceManager.GetString("PermissionErrorTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Personal area uri.
        /// </summary>
        public static string PersonalAreaUri {
            get {
                return ResourceManager.GetString("PersonalAreaUri");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pip.
        /// </summary>
        public static string Pip {
            get {
                return ResourceManager.GetString("Pip");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pips from high.
        /// </summary>
        public static string PipsFromHigh {
            get {
                return ResourceManager.GetString("PipsFromHigh");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pips from low.
        /// </summary>
        public static string PipsFromLow {
            get {
                return ResourceManager.GetString("PipsFromLow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Place stop order.
        /// </summary>
        public static string PlaceStopOrder {
            get {
                return ResourceManager.GetString("PlaceStopOrder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Platform news url.
        /// </summary>
        public static string PlatformNewsUrl {
            get {
                return ResourceManager.GetString("PlatformNewsUrl");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Play pause market replay.
        /// </summary>
        public static string PlayPauseMarketReplay {
            get {
                return ResourceManager.GetString("PlayPauseMarketReplay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Play sound error.
        /// </summary>
        public static string PlaySoundError {
            get {
                return ResourceManager.GetString("PlaySoundError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PnL.
        /// </summary>
        public static string PnL {
            get {
                return ResourceManager.GetString("PnL");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pnl per contract.
        /// </summary>
        public static string PnlPerContract {
            get {
                return ResourceManager.GetString("PnlPerContract");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PnL section.
        /// </summary>
        public static string PnLSection {
            get {
                return ResourceManager.GetString("PnLSection");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Poc alert.
        /// </summary>
        public static string PocAlert {
            get {
                return ResourceManager.GetString("PocAlert");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Poc color.
        /// </summary>
        public static string PocColor {
            get {
                return ResourceManager.GetString("PocColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Portfolio has active orders message.
        /// </summary>
        public static string PortfolioHasActiveOrdersMessage {
            get {
                return ResourceManager.GetString("PortfolioHasActiveOrdersMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Portfolio has opened positions message.
        /// </summary>
        public static string PortfolioHasOpenedPositionsMessage {
            get {
                return ResourceManager.GetString("PortfolioHasOpenedPositionsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Portfolio is not selected.
        /// </summary>
        public static string PortfolioIsNotSelected {
            get {
                return ResourceManager.GetString("PortfolioIsNotSelected");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Portfolio limit type.
        /// </summary>
        public static string PortfolioLimitType {
            get {
                return ResourceManager.GetString("PortfolioLimitType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Portfolio name.
        /// </summary>
        public static string PortfolioName {
            get {
                return ResourceManager.GetString("PortfolioName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Portfolio name description.
        /// </summary>
        public static string PortfolioNameDescription {
            get {
                return ResourceManager.GetString("PortfolioNameDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Portfolio refresh.
        /// </summary>
        public static string PortfolioRefresh {
            get {
                return ResourceManager.GetString("PortfolioRefresh");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Portfolio refresh failed.
        /// </summary>
        public static string PortfolioRefreshFailed {
            get {
                return ResourceManager.GetString("PortfolioRefreshFailed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Portfolio refresh stopped.
        /// </summary>
        public static string PortfolioRefreshStopped {
            get {
                return ResourceManager.GetString("PortfolioRefreshStopped");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Portfolios title.
        /// </summary>
        public static string PortfoliosTitle {
            get {
                return ResourceManager.GetString("PortfoliosTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Position.
        /// </summary>
        public static string Position {
            get {
                return ResourceManager.GetString("Position");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Position border.
        /// </summary>
        public static string PositionBorder {
            get {
                return ResourceManager.GetString("PositionBorder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Position closed message.
        /// </summary>
        public static string PositionClosedMessage {
            get {
                return ResourceManager.GetString("PositionClosedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positions.
        /// </summary>
        public static string Positions {
            get {
                return ResourceManager.GetString("Positions");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positions crypto.
        /// </summary>
        public static string PositionsCrypto {
            get {
                return ResourceManager.GetString("PositionsCrypto");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positions crypto description.
        /// </summary>
        public static string PositionsCryptoDescription {
            get {
                return ResourceManager.GetString("PositionsCryptoDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positions futures.
        /// </summary>
        public static string PositionsFutures {
            get {
                return ResourceManager.GetString("PositionsFutures");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positions futures description.
        /// </summary>
        public static string PositionsFuturesDescription {
            get {
                return ResourceManager.GetString("PositionsFuturesDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positions list title.
        /// </summary>
        public static string PositionsListTitle {
            get {
                return ResourceManager.GetString("PositionsListTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positions stocks.
        /// </summary>
        public static string PositionsStocks {
            get {
                return ResourceManager.GetString("PositionsStocks");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positions stocks description.
        /// </summary>
        public static string PositionsStocksDescription {
            get {
                return ResourceManager.GetString("PositionsStocksDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positive.
        /// </summary>
        public static string Positive {
            get {
                return ResourceManager.GetString("Positive");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positivebar color.
        /// </summary>
        public static string PositivebarColor {
            get {
                return ResourceManager.GetString("PositivebarColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positive delta.
        /// </summary>
        public static string PositiveDelta {
            get {
                return ResourceManager.GetString("PositiveDelta");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positive negative delta profile.
        /// </summary>
        public static string PositiveNegativeDeltaProfile {
            get {
                return ResourceManager.GetString("PositiveNegativeDeltaProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positive pnl.
        /// </summary>
        public static string PositivePnl {
            get {
                return ResourceManager.GetString("PositivePnl");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Positive profit color.
        /// </summary>
        public static string PositiveProfitColor {
            get {
                return ResourceManager.GetString("PositiveProfitColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Post only.
        /// </summary>
        public static string PostOnly {
            get {
                return ResourceManager.GetString("PostOnly");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Post only description.
        /// </summary>
        public static string PostOnlyDescription {
            get {
                return ResourceManager.GetString("PostOnlyDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Powered by dx feed.
        /// </summary>
        public static string PoweredByDxFeed {
            get {
                return ResourceManager.GetString("PoweredByDxFeed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Powered by dx feed charts.
        /// </summary>
        public static string PoweredByDxFeedCharts {
            get {
                return ResourceManager.GetString("PoweredByDxFeedCharts");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pow scale.
        /// </summary>
        public static string PowScale {
            get {
                return ResourceManager.GetString("PowScale");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Press esc to exit.
        /// </summary>
        public static string PressEscToExit {
            get {
                return ResourceManager.GetString("PressEscToExit");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Previous layout.
        /// </summary>
        public static string PreviousLayout {
            get {
                return ResourceManager.GetString("PreviousLayout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Price.
        /// </summary>
        public static string Price {
            get {
                return ResourceManager.GetString("Price");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Price channel.
        /// </summary>
        public static string PriceChannel {
            get {
                return ResourceManager.GetString("PriceChannel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Price digits.
        /// </summary>
        public static string PriceDigits {
            get {
                return ResourceManager.GetString("PriceDigits");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Price line color.
        /// </summary>
        public static string PriceLineColor {
            get {
                return ResourceManager.GetString("PriceLineColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Price location.
        /// </summary>
        public static string PriceLocation {
            get {
                return ResourceManager.GetString("PriceLocation");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Price offset.
        /// </summary>
        public static string PriceOffset {
            get {
                return ResourceManager.GetString("PriceOffset");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Price PnL.
        /// </summary>
        public static string PricePnL {
            get {
                return ResourceManager.GetString("PricePnL");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Price range.
        /// </summary>
        public static string PriceRange {
            get {
                return ResourceManager.GetString("PriceRange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pricesettings.
        /// </summary>
        public static string Pricesettings {
            get {
                return ResourceManager.GetString("Pricesettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Prices per row.
        /// </summary>
        public static string PricesPerRow {
            get {
                return ResourceManager.GetString("PricesPerRow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Private key.
        /// </summary>
        public static string PrivateKey {
            get {
                return ResourceManager.GetString("PrivateKey");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Private key description.
        /// </summary>
        public static string PrivateKeyDescription {
            get {
                return ResourceManager.GetString("PrivateKeyDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Probe.
        /// </summary>
        public static string Probe {
            get {
                return ResourceManager.GetString("Probe");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Profile.
        /// </summary>
        public static string Profile {
            get {
                return ResourceManager.GetString("Profile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Profile color.
        /// </summary>
        public static string ProfileColor {
            get {
                return ResourceManager.GetString("ProfileColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Profile over TPO.
        /// </summary>
        public static string ProfileOverTPO {
            get {
                return ResourceManager.GetString("ProfileOverTPO");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Profit color.
        /// </summary>
        public static string ProfitColor {
            get {
                return ResourceManager.GetString("ProfitColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Profit target.
        /// </summary>
        public static string ProfitTarget {
            get {
                return ResourceManager.GetString("ProfitTarget");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Prop dom.
        /// </summary>
        public static string PropDom {
            get {
                return ResourceManager.GetString("PropDom");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Prop dom descriptin.
        /// </summary>
        public static string PropDomDescriptin {
            get {
                return ResourceManager.GetString("PropDomDescriptin");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Properties.
        /// </summary>
        public static string Properties {
            get {
                return ResourceManager.GetString("Properties");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Proportionbyallbars.
        /// </summary>
        public static string Proportionbyallbars {
            get {
                return ResourceManager.GetString("Proportionbyallbars");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Proportion settings 2.
        /// </summary>
        public static string ProportionSettings2 {
            get {
                return ResourceManager.GetString("ProportionSettings2");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Proportion volume.
        /// </summary>
        public static string ProportionVolume {
            get {
                return ResourceManager.GetString("ProportionVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Proportoin gradient rate.
        /// </summary>
        public static string ProportoinGradientRate {
            get {
                return ResourceManager.GetString("ProportoinGradientRate");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Qty.
        /// </summary>
        public static string Qty {
            get {
                return ResourceManager.GetString("Qty");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Question cancel ask.
        /// </summary>
        public static string QuestionCancelAsk {
            get {
                return ResourceManager.GetString("QuestionCancelAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Question cancel bid.
        /// </summary>
        public static string QuestionCancelBid {
            get {
                return ResourceManager.GetString("QuestionCancelBid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Question cancel limit orders.
        /// </summary>
        public static string QuestionCancelLimitOrders {
            get {
                return ResourceManager.GetString("QuestionCancelLimitOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Question cancel stop orders.
        /// </summary>
        public static string QuestionCancelStopOrders {
            get {
                return ResourceManager.GetString("QuestionCancelStopOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Question flatten all.
        /// </summary>
        public static string QuestionFlattenAll {
            get {
                return ResourceManager.GetString("QuestionFlattenAll");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Question for cancel pending.
        /// </summary>
        public static string QuestionForCancelPending {
            get {
                return ResourceManager.GetString("QuestionForCancelPending");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Question format.
        /// </summary>
        public static string QuestionFormat {
            get {
                return ResourceManager.GetString("QuestionFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Question for open pending.
        /// </summary>
        public static string QuestionForOpenPending {
            get {
                return ResourceManager.GetString("QuestionForOpenPending");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Question for open pending short.
        /// </summary>
        public static string QuestionForOpenPendingShort {
            get {
                return ResourceManager.GetString("QuestionForOpenPendingShort");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Queue.
        /// </summary>
        public static string Queue {
            get {
                return ResourceManager.GetString("Queue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quick create strategy.
        /// </summary>
        public static string QuickCreateStrategy {
            get {
                return ResourceManager.GetString("QuickCreateStrategy");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quick create strategy description.
        /// </summary>
        public static string QuickCreateStrategyDescription {
            get {
                return ResourceManager.GetString("QuickCreateStrategyDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quik atomic reregister.
        /// </summary>
        public static string QuikAtomicReregister {
            get {
                return ResourceManager.GetString("QuikAtomicReregister");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quik path.
        /// </summary>
        public static string QuikPath {
            get {
                return ResourceManager.GetString("QuikPath");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range filter.
        /// </summary>
        public static string RangeFilter {
            get {
                return ResourceManager.GetString("RangeFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rate platform.
        /// </summary>
        public static string RatePlatform {
            get {
                return ResourceManager.GetString("RatePlatform");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ready.
        /// </summary>
        public static string Ready {
            get {
                return ResourceManager.GetString("Ready");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Realtimemode.
        /// </summary>
        public static string Realtimemode {
            get {
                return ResourceManager.GetString("Realtimemode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recommendations chart load days.
        /// </summary>
        public static string RecommendationsChartLoadDays {
            get {
                return ResourceManager.GetString("RecommendationsChartLoadDays");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recover damaged data.
        /// </summary>
        public static string RecoverDamagedData {
            get {
                return ResourceManager.GetString("RecoverDamagedData");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rectangle.
        /// </summary>
        public static string Rectangle {
            get {
                return ResourceManager.GetString("Rectangle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redraw interval.
        /// </summary>
        public static string RedrawInterval {
            get {
                return ResourceManager.GetString("RedrawInterval");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reduce only.
        /// </summary>
        public static string ReduceOnly {
            get {
                return ResourceManager.GetString("ReduceOnly");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reduce only description.
        /// </summary>
        public static string ReduceOnlyDescription {
            get {
                return ResourceManager.GetString("ReduceOnlyDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reducing position.
        /// </summary>
        public static string ReducingPosition {
            get {
                return ResourceManager.GetString("ReducingPosition");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reload indicator types done.
        /// </summary>
        public static string ReloadIndicatorTypesDone {
            get {
                return ResourceManager.GetString("ReloadIndicatorTypesDone");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reload indicator types error.
        /// </summary>
        public static string ReloadIndicatorTypesError {
            get {
                return ResourceManager.GetString("ReloadIndicatorTypesError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reload strategy types done.
        /// </summary>
        public static string ReloadStrategyTypesDone {
            get {
                return ResourceManager.GetString("ReloadStrategyTypesDone");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reload strategy types error.
        /// </summary>
        public static string ReloadStrategyTypesError {
            get {
                return ResourceManager.GetString("ReloadStrategyTypesError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove favorite snapshot question.
        /// </summary>
        public static string RemoveFavoriteSnapshotQuestion {
            get {
                return ResourceManager.GetString("RemoveFavoriteSnapshotQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove favorite template question.
        /// </summary>
        public static string RemoveFavoriteTemplateQuestion {
            get {
                return ResourceManager.GetString("RemoveFavoriteTemplateQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove from workspace.
        /// </summary>
        public static string RemoveFromWorkspace {
            get {
                return ResourceManager.GetString("RemoveFromWorkspace");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove portfolio group message.
        /// </summary>
        public static string RemovePortfolioGroupMessage {
            get {
                return ResourceManager.GetString("RemovePortfolioGroupMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove strategy message.
        /// </summary>
        public static string RemoveStrategyMessage {
            get {
                return ResourceManager.GetString("RemoveStrategyMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove strategy template message.
        /// </summary>
        public static string RemoveStrategyTemplateMessage {
            get {
                return ResourceManager.GetString("RemoveStrategyTemplateMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove trade message.
        /// </summary>
        public static string RemoveTradeMessage {
            get {
                return ResourceManager.GetString("RemoveTradeMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Removing favorite snapshot.
        /// </summary>
        public static string RemovingFavoriteSnapshot {
            get {
                return ResourceManager.GetString("RemovingFavoriteSnapshot");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Removing favorite template.
        /// </summary>
        public static string RemovingFavoriteTemplate {
            get {
                return ResourceManager.GetString("RemovingFavoriteTemplate");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename button.
        /// </summary>
        public static string RenameButton {
            get {
                return ResourceManager.GetString("RenameButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename layout title.
        /// </summary>
        public static string RenameLayoutTitle {
            get {
                return ResourceManager.GetString("RenameLayoutTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename panel parameter template title.
        /// </summary>
        public static string RenamePanelParameterTemplateTitle {
            get {
                return ResourceManager.GetString("RenamePanelParameterTemplateTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename workspace title.
        /// </summary>
        public static string RenameWorkspaceTitle {
            get {
                return ResourceManager.GetString("RenameWorkspaceTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Renderer type.
        /// </summary>
        public static string RendererType {
            get {
                return ResourceManager.GetString("RendererType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rendering.
        /// </summary>
        public static string Rendering {
            get {
                return ResourceManager.GetString("Rendering");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Renew your license.
        /// </summary>
        public static string RenewYourLicense {
            get {
                return ResourceManager.GetString("RenewYourLicense");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repetitive alert.
        /// </summary>
        public static string RepetitiveAlert {
            get {
                return ResourceManager.GetString("RepetitiveAlert");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay.
        /// </summary>
        public static string Replay {
            get {
                return ResourceManager.GetString("Replay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay available count instruments for your account message.
        /// </summary>
        public static string ReplayAvailableCountInstrumentsForYourAccountMessage {
            get {
                return ResourceManager.GetString("ReplayAvailableCountInstrumentsForYourAccountMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay available count instruments message.
        /// </summary>
        public static string ReplayAvailableCountInstrumentsMessage {
            get {
                return ResourceManager.GetString("ReplayAvailableCountInstrumentsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay available instruments for demo message.
        /// </summary>
        public static string ReplayAvailableInstrumentsForDemoMessage {
            get {
                return ResourceManager.GetString("ReplayAvailableInstrumentsForDemoMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay available instruments for expired demo message.
        /// </summary>
        public static string ReplayAvailableInstrumentsForExpiredDemoMessage {
            get {
                return ResourceManager.GetString("ReplayAvailableInstrumentsForExpiredDemoMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay by candles and generated best prices.
        /// </summary>
        public static string ReplayByCandlesAndGeneratedBestPrices {
            get {
                return ResourceManager.GetString("ReplayByCandlesAndGeneratedBestPrices");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay by candles and generated best prices description.
        /// </summary>
        public static string ReplayByCandlesAndGeneratedBestPricesDescription {
            get {
                return ResourceManager.GetString("ReplayByCandlesAndGeneratedBestPricesDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay by ticks and DOM.
        /// </summary>
        public static string ReplayByTicksAndDOM {
            get {
                return ResourceManager.GetString("ReplayByTicksAndDOM");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay by ticks and DOM description.
        /// </summary>
        public static string ReplayByTicksAndDOMDescription {
            get {
                return ResourceManager.GetString("ReplayByTicksAndDOMDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay by ticks and generated best prices.
        /// </summary>
        public static string ReplayByTicksAndGeneratedBestPrices {
            get {
                return ResourceManager.GetString("ReplayByTicksAndGeneratedBestPrices");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay by ticks and generated best prices description.
        /// </summary>
        public static string ReplayByTicksAndGeneratedBestPricesDescription {
            get {
                return ResourceManager.GetString("ReplayByTicksAndGeneratedBestPricesDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay disabled demo mesage.
        /// </summary>
        public static string ReplayDisabledDemoMesage {
            get {
                return ResourceManager.GetString("ReplayDisabledDemoMesage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay disabled expired demo mesage.
        /// </summary>
        public static string ReplayDisabledExpiredDemoMesage {
            get {
                return ResourceManager.GetString("ReplayDisabledExpiredDemoMesage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay disabled extended demo message.
        /// </summary>
        public static string ReplayDisabledExtendedDemoMessage {
            get {
                return ResourceManager.GetString("ReplayDisabledExtendedDemoMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay disabled with details message.
        /// </summary>
        public static string ReplayDisabledWithDetailsMessage {
            get {
                return ResourceManager.GetString("ReplayDisabledWithDetailsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay disconnected message.
        /// </summary>
        public static string ReplayDisconnectedMessage {
            get {
                return ResourceManager.GetString("ReplayDisconnectedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay historu depth limit for demo DOM message.
        /// </summary>
        public static string ReplayHistoruDepthLimitForDemoDOMMessage {
            get {
                return ResourceManager.GetString("ReplayHistoruDepthLimitForDemoDOMMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay historu depth limit for demo message.
        /// </summary>
        public static string ReplayHistoruDepthLimitForDemoMessage {
            get {
                return ResourceManager.GetString("ReplayHistoruDepthLimitForDemoMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay historu depth limit for expired demo message.
        /// </summary>
        public static string ReplayHistoruDepthLimitForExpiredDemoMessage {
            get {
                return ResourceManager.GetString("ReplayHistoruDepthLimitForExpiredDemoMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay historu depth limit for extended demo DOM message.
        /// </summary>
        public static string ReplayHistoruDepthLimitForExtendedDemoDOMMessage {
            get {
                return ResourceManager.GetString("ReplayHistoruDepthLimitForExtendedDemoDOMMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay historu depth limit for extended demo message.
        /// </summary>
        public static string ReplayHistoruDepthLimitForExtendedDemoMessage {
            get {
                return ResourceManager.GetString("ReplayHistoruDepthLimitForExtendedDemoMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay historu depth limit for extended demo trades message.
        /// </summary>
        public static string ReplayHistoruDepthLimitForExtendedDemoTradesMessage {
            get {
                return ResourceManager.GetString("ReplayHistoruDepthLimitForExtendedDemoTradesMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay paused.
        /// </summary>
        public static string ReplayPaused {
            get {
                return ResourceManager.GetString("ReplayPaused");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay started.
        /// </summary>
        public static string ReplayStarted {
            get {
                return ResourceManager.GetString("ReplayStarted");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replay stopped.
        /// </summary>
        public static string ReplayStopped {
            get {
                return ResourceManager.GetString("ReplayStopped");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request current server error.
        /// </summary>
        public static string RequestCurrentServerError {
            get {
                return ResourceManager.GetString("RequestCurrentServerError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request new function.
        /// </summary>
        public static string RequestNewFunction {
            get {
                return ResourceManager.GetString("RequestNewFunction");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request timeout description.
        /// </summary>
        public static string RequestTimeoutDescription {
            get {
                return ResourceManager.GetString("RequestTimeoutDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request timeout ms.
        /// </summary>
        public static string RequestTimeoutMs {
            get {
                return ResourceManager.GetString("RequestTimeoutMs");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Required error message.
        /// </summary>
        public static string RequiredErrorMessage {
            get {
                return ResourceManager.GetString("RequiredErrorMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Required write suggest.
        /// </summary>
        public static string RequiredWriteSuggest {
            get {
                return ResourceManager.GetString("RequiredWriteSuggest");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset.
        /// </summary>
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset grid control.
        /// </summary>
        public static string ResetGridControl {
            get {
                return ResourceManager.GetString("ResetGridControl");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset hot keys title.
        /// </summary>
        public static string ResetHotKeysTitle {
            get {
                return ResourceManager.GetString("ResetHotKeysTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset interval.
        /// </summary>
        public static string ResetInterval {
            get {
                return ResourceManager.GetString("ResetInterval");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset layout.
        /// </summary>
        public static string ResetLayout {
            get {
                return ResourceManager.GetString("ResetLayout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset portfolio done.
        /// </summary>
        public static string ResetPortfolioDone {
            get {
                return ResourceManager.GetString("ResetPortfolioDone");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset portfolio error.
        /// </summary>
        public static string ResetPortfolioError {
            get {
                return ResourceManager.GetString("ResetPortfolioError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset portfolio question.
        /// </summary>
        public static string ResetPortfolioQuestion {
            get {
                return ResourceManager.GetString("ResetPortfolioQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset settings.
        /// </summary>
        public static string ResetSettings {
            get {
                return ResourceManager.GetString("ResetSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Restore database error.
        /// </summary>
        public static string RestoreDatabaseError {
            get {
                return ResourceManager.GetString("RestoreDatabaseError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Restore database from.
        /// </summary>
        public static string RestoreDatabaseFrom {
            get {
                return ResourceManager.GetString("RestoreDatabaseFrom");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reverse.
        /// </summary>
        public static string Reverse {
            get {
                return ResourceManager.GetString("Reverse");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reverse position question.
        /// </summary>
        public static string ReversePositionQuestion {
            get {
                return ResourceManager.GetString("ReversePositionQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rewrite button.
        /// </summary>
        public static string RewriteButton {
            get {
                return ResourceManager.GetString("RewriteButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Right.
        /// </summary>
        public static string Right {
            get {
                return ResourceManager.GetString("Right");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Right price label.
        /// </summary>
        public static string RightPriceLabel {
            get {
                return ResourceManager.GetString("RightPriceLabel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Right to left.
        /// </summary>
        public static string RightToLeft {
            get {
                return ResourceManager.GetString("RightToLeft");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Risk percent.
        /// </summary>
        public static string RiskPercent {
            get {
                return ResourceManager.GetString("RiskPercent");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Risk profit ratio.
        /// </summary>
        public static string RiskProfitRatio {
            get {
                return ResourceManager.GetString("RiskProfitRatio");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rithmic error question.
        /// </summary>
        public static string RithmicErrorQuestion {
            get {
                return ResourceManager.GetString("RithmicErrorQuestion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Route.
        /// </summary>
        public static string Route {
            get {
                return ResourceManager.GetString("Route");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Router.
        /// </summary>
        public static string Router {
            get {
                return ResourceManager.GetString("Router");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rows height.
        /// </summary>
        public static string RowsHeight {
            get {
                return ResourceManager.GetString("RowsHeight");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ruler.
        /// </summary>
        public static string Ruler {
            get {
                return ResourceManager.GetString("Ruler");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ruler color.
        /// </summary>
        public static string RulerColor {
            get {
                return ResourceManager.GetString("RulerColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Safe spread for stop order.
        /// </summary>
        public static string SafeSpreadForStopOrder {
            get {
                return ResourceManager.GetString("SafeSpreadForStopOrder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Safe spread in percents.
        /// </summary>
        public static string SafeSpreadInPercents {
            get {
                return ResourceManager.GetString("SafeSpreadInPercents");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Safe spread in ticks.
        /// </summary>
        public static string SafeSpreadInTicks {
            get {
                return ResourceManager.GetString("SafeSpreadInTicks");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Same color.
        /// </summary>
        public static string SameColor {
            get {
                return ResourceManager.GetString("SameColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Same tick background.
        /// </summary>
        public static string SameTickBackground {
            get {
                return ResourceManager.GetString("SameTickBackground");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Same tick text.
        /// </summary>
        public static string SameTickText {
            get {
                return ResourceManager.GetString("SameTickText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Saturday.
        /// </summary>
        public static string Saturday {
            get {
                return ResourceManager.GetString("Saturday");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save workspace error and after reload.
        /// </summary>
        public static string SaveWorkspaceErrorAndAfterReload {
            get {
                return ResourceManager.GetString("SaveWorkspaceErrorAndAfterReload");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Saving current wokspace.
        /// </summary>
        public static string SavingCurrentWokspace {
            get {
                return ResourceManager.GetString("SavingCurrentWokspace");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to S button tooltip.
        /// </summary>
        public static string SButtonTooltip {
            get {
                return ResourceManager.GetString("SButtonTooltip");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scale.
        /// </summary>
        public static string Scale {
            get {
                return ResourceManager.GetString("Scale");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scalping DOM.
        /// </summary>
        public static string ScalpingDOM {
            get {
                return ResourceManager.GetString("ScalpingDOM");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scalping DOM dark.
        /// </summary>
        public static string ScalpingDOMDark {
            get {
                return ResourceManager.GetString("ScalpingDOMDark");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scalping DOM description.
        /// </summary>
        public static string ScalpingDOMDescription {
            get {
                return ResourceManager.GetString("ScalpingDOMDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scalping DOM full description.
        /// </summary>
        public static string ScalpingDOMFullDescription {
            get {
                return ResourceManager.GetString("ScalpingDOMFullDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Screenshot target.
        /// </summary>
        public static string ScreenshotTarget {
            get {
                return ResourceManager.GetString("ScreenshotTarget");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scroll.
        /// </summary>
        public static string Scroll {
            get {
                return ResourceManager.GetString("Scroll");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search prints inside time filter.
        /// </summary>
        public static string SearchPrintsInsideTimeFilter {
            get {
                return ResourceManager.GetString("SearchPrintsInsideTimeFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Second dev.
        /// </summary>
        public static string SecondDev {
            get {
                return ResourceManager.GetString("SecondDev");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Securities not found.
        /// </summary>
        public static string SecuritiesNotFound {
            get {
                return ResourceManager.GetString("SecuritiesNotFound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security is not selected.
        /// </summary>
        public static string SecurityIsNotSelected {
            get {
                return ResourceManager.GetString("SecurityIsNotSelected");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security not found.
        /// </summary>
        public static string SecurityNotFound {
            get {
                return ResourceManager.GetString("SecurityNotFound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select action.
        /// </summary>
        public static string SelectAction {
            get {
                return ResourceManager.GetString("SelectAction");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select all.
        /// </summary>
        public static string SelectAll {
            get {
                return ResourceManager.GetString("SelectAll");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select connector type title.
        /// </summary>
        public static string SelectConnectorTypeTitle {
            get {
                return ResourceManager.GetString("SelectConnectorTypeTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selected instruments already watching.
        /// </summary>
        public static string SelectedInstrumentsAlreadyWatching {
            get {
                return ResourceManager.GetString("SelectedInstrumentsAlreadyWatching");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selected row color.
        /// </summary>
        public static string SelectedRowColor {
            get {
                return ResourceManager.GetString("SelectedRowColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selection back ground color.
        /// </summary>
        public static string SelectionBackGroundColor {
            get {
                return ResourceManager.GetString("SelectionBackGroundColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selection color.
        /// </summary>
        public static string SelectionColor {
            get {
                return ResourceManager.GetString("SelectionColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select max value.
        /// </summary>
        public static string SelectMaxValue {
            get {
                return ResourceManager.GetString("SelectMaxValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select one option to continue.
        /// </summary>
        public static string SelectOneOptionToContinue {
            get {
                return ResourceManager.GetString("SelectOneOptionToContinue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select trading account.
        /// </summary>
        public static string SelectTradingAccount {
            get {
                return ResourceManager.GetString("SelectTradingAccount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell.
        /// </summary>
        public static string SELL {
            get {
                return ResourceManager.GetString("Sell");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell.
        /// </summary>
        public static string Sell {
            get {
                return ResourceManager.GetString("Sell");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell ask.
        /// </summary>
        public static string SellAsk {
            get {
                return ResourceManager.GetString("SellAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell bid.
        /// </summary>
        public static string SellBid {
            get {
                return ResourceManager.GetString("SellBid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell border.
        /// </summary>
        public static string SellBorder {
            get {
                return ResourceManager.GetString("SellBorder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell color.
        /// </summary>
        public static string SellColor {
            get {
                return ResourceManager.GetString("SellColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell limit at format.
        /// </summary>
        public static string SellLimitAtFormat {
            get {
                return ResourceManager.GetString("SellLimitAtFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell market.
        /// </summary>
        public static string SellMarket {
            get {
                return ResourceManager.GetString("SellMarket");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell orders.
        /// </summary>
        public static string SellOrders {
            get {
                return ResourceManager.GetString("SellOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sells.
        /// </summary>
        public static string Sells {
            get {
                return ResourceManager.GetString("Sells");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sellsbackgroudcolor.
        /// </summary>
        public static string Sellsbackgroudcolor {
            get {
                return ResourceManager.GetString("Sellsbackgroudcolor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sellsfontcolor.
        /// </summary>
        public static string Sellsfontcolor {
            get {
                return ResourceManager.GetString("Sellsfontcolor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sellspreadtrades.
        /// </summary>
        public static string sellspreadtrades {
            get {
                return ResourceManager.GetString("sellspreadtrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell stop at format.
        /// </summary>
        public static string SellStopAtFormat {
            get {
                return ResourceManager.GetString("SellStopAtFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sell stop limit at format.
        /// </summary>
        public static string SellStopLimitAtFormat {
            get {
                return ResourceManager.GetString("SellStopLimitAtFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Send button.
        /// </summary>
        public static string SendButton {
            get {
                return ResourceManager.GetString("SendButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Send database error archive.
        /// </summary>
        public static string SendDatabaseErrorArchive {
            get {
                return ResourceManager.GetString("SendDatabaseErrorArchive");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Separated trades filters category.
        /// </summary>
        public static string SeparatedTradesFiltersCategory {
            get {
                return ResourceManager.GetString("SeparatedTradesFiltersCategory");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Separate trades.
        /// </summary>
        public static string SeparateTrades {
            get {
                return ResourceManager.GetString("SeparateTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server 1.
        /// </summary>
        public static string Server1 {
            get {
                return ResourceManager.GetString("Server1");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Serverisunvailable.
        /// </summary>
        public static string Serverisunvailable {
            get {
                return ResourceManager.GetString("Serverisunvailable");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Serverisunvailable pleasetrylater.
        /// </summary>
        public static string ServerisunvailablePleasetrylater {
            get {
                return ResourceManager.GetString("ServerisunvailablePleasetrylater");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Servers.
        /// </summary>
        public static string Servers {
            get {
                return ResourceManager.GetString("Servers");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Session delta mode.
        /// </summary>
        public static string SessionDeltaMode {
            get {
                return ResourceManager.GetString("SessionDeltaMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Session end.
        /// </summary>
        public static string SessionEnd {
            get {
                return ResourceManager.GetString("SessionEnd");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Session start.
        /// </summary>
        public static string SessionStart {
            get {
                return ResourceManager.GetString("SessionStart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Session time.
        /// </summary>
        public static string SessionTime {
            get {
                return ResourceManager.GetString("SessionTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Set default template settings error.
        /// </summary>
        public static string SetDefaultTemplateSettingsError {
            get {
                return ResourceManager.GetString("SetDefaultTemplateSettingsError");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Settings strategy grup header.
        /// </summary>
        public static string SettingsStrategyGrupHeader {
            get {
                return ResourceManager.GetString("SettingsStrategyGrupHeader");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Settings text.
        /// </summary>
        public static string SettingsText {
            get {
                return ResourceManager.GetString("SettingsText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setting work only in cumulative mode.
        /// </summary>
        public static string SettingWorkOnlyInCumulativeMode {
            get {
                return ResourceManager.GetString("SettingWorkOnlyInCumulativeMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Set up workspace title.
        /// </summary>
        public static string SetUpWorkspaceTitle {
            get {
                return ResourceManager.GetString("SetUpWorkspaceTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Set zero to ignore.
        /// </summary>
        public static string SetZeroToIgnore {
            get {
                return ResourceManager.GetString("SetZeroToIgnore");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Short instruments count.
        /// </summary>
        public static string ShortInstrumentsCount {
            get {
                return ResourceManager.GetString("ShortInstrumentsCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show.
        /// </summary>
        public static string Show {
            get {
                return ResourceManager.GetString("Show");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show alert icon.
        /// </summary>
        public static string ShowAlertIcon {
            get {
                return ResourceManager.GetString("ShowAlertIcon");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show bars.
        /// </summary>
        public static string ShowBars {
            get {
                return ResourceManager.GetString("ShowBars");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show bid ask.
        /// </summary>
        public static string ShowBidAsk {
            get {
                return ResourceManager.GetString("ShowBidAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show close.
        /// </summary>
        public static string ShowClose {
            get {
                return ResourceManager.GetString("ShowClose");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show cum ticks.
        /// </summary>
        public static string ShowCumTicks {
            get {
                return ResourceManager.GetString("ShowCumTicks");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show cumulative.
        /// </summary>
        public static string ShowCumulative {
            get {
                return ResourceManager.GetString("ShowCumulative");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show cumulative ticks.
        /// </summary>
        public static string ShowCumulativeTicks {
            get {
                return ResourceManager.GetString("ShowCumulativeTicks");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show cumulative values.
        /// </summary>
        public static string ShowCumulativeValues {
            get {
                return ResourceManager.GetString("ShowCumulativeValues");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show cumulative values description.
        /// </summary>
        public static string ShowCumulativeValuesDescription {
            get {
                return ResourceManager.GetString("ShowCumulativeValuesDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show current day.
        /// </summary>
        public static string ShowCurrentDay {
            get {
                return ResourceManager.GetString("ShowCurrentDay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show current level one.
        /// </summary>
        public static string ShowCurrentLevelOne {
            get {
                return ResourceManager.GetString("ShowCurrentLevelOne");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show date.
        /// </summary>
        public static string ShowDate {
            get {
                return ResourceManager.GetString("ShowDate");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show delta.
        /// </summary>
        public static string ShowDelta {
            get {
                return ResourceManager.GetString("ShowDelta");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show description.
        /// </summary>
        public static string ShowDescription {
            get {
                return ResourceManager.GetString("ShowDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show direction marker.
        /// </summary>
        public static string ShowDirectionMarker {
            get {
                return ResourceManager.GetString("ShowDirectionMarker");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show doi.
        /// </summary>
        public static string ShowDoi {
            get {
                return ResourceManager.GetString("ShowDoi");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show empty pricelevels.
        /// </summary>
        public static string ShowEmptyPricelevels {
            get {
                return ResourceManager.GetString("ShowEmptyPricelevels");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show filter panel.
        /// </summary>
        public static string ShowFilterPanel {
            get {
                return ResourceManager.GetString("ShowFilterPanel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show grid.
        /// </summary>
        public static string ShowGrid {
            get {
                return ResourceManager.GetString("ShowGrid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show high low.
        /// </summary>
        public static string ShowHighLow {
            get {
                return ResourceManager.GetString("ShowHighLow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show high low prices.
        /// </summary>
        public static string ShowHighLowPrices {
            get {
                return ResourceManager.GetString("ShowHighLowPrices");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show histogram.
        /// </summary>
        public static string ShowHistogram {
            get {
                return ResourceManager.GetString("ShowHistogram");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show hor grid.
        /// </summary>
        public static string ShowHorGrid {
            get {
                return ResourceManager.GetString("ShowHorGrid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show indicators value on mouse over.
        /// </summary>
        public static string ShowIndicatorsValueOnMouseOver {
            get {
                return ResourceManager.GetString("ShowIndicatorsValueOnMouseOver");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show labels of finished lines.
        /// </summary>
        public static string ShowLabelsOfFinishedLines {
            get {
                return ResourceManager.GetString("ShowLabelsOfFinishedLines");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show last trade.
        /// </summary>
        public static string ShowLastTrade {
            get {
                return ResourceManager.GetString("ShowLastTrade");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show legend.
        /// </summary>
        public static string ShowLegend {
            get {
                return ResourceManager.GetString("ShowLegend");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show maximum level.
        /// </summary>
        public static string ShowMaximumLevel {
            get {
                return ResourceManager.GetString("ShowMaximumLevel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show median.
        /// </summary>
        public static string ShowMedian {
            get {
                return ResourceManager.GetString("ShowMedian");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show milliseconds.
        /// </summary>
        public static string ShowMilliseconds {
            get {
                return ResourceManager.GetString("ShowMilliseconds");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show open.
        /// </summary>
        public static string ShowOpen {
            get {
                return ResourceManager.GetString("ShowOpen");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show perc price change.
        /// </summary>
        public static string ShowPercPriceChange {
            get {
                return ResourceManager.GetString("ShowPercPriceChange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show prev L1 data.
        /// </summary>
        public static string ShowPrevL1Data {
            get {
                return ResourceManager.GetString("ShowPrevL1Data");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show prev L1 data description.
        /// </summary>
        public static string ShowPrevL1DataDescription {
            get {
                return ResourceManager.GetString("ShowPrevL1DataDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show price change.
        /// </summary>
        public static string ShowPriceChange {
            get {
                return ResourceManager.GetString("ShowPriceChange");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show renderer info.
        /// </summary>
        public static string ShowRendererInfo {
            get {
                return ResourceManager.GetString("ShowRendererInfo");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show SMA.
        /// </summary>
        public static string ShowSMA {
            get {
                return ResourceManager.GetString("ShowSMA");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show small trades.
        /// </summary>
        public static string ShowSmallTrades {
            get {
                return ResourceManager.GetString("ShowSmallTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show status bar.
        /// </summary>
        public static string ShowStatusBar {
            get {
                return ResourceManager.GetString("ShowStatusBar");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show status bar description.
        /// </summary>
        public static string ShowStatusBarDescription {
            get {
                return ResourceManager.GetString("ShowStatusBarDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show text.
        /// </summary>
        public static string ShowText {
            get {
                return ResourceManager.GetString("ShowText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show ticks count.
        /// </summary>
        public static string ShowTicksCount {
            get {
                return ResourceManager.GetString("ShowTicksCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show time.
        /// </summary>
        public static string ShowTime {
            get {
                return ResourceManager.GetString("ShowTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show total volume.
        /// </summary>
        public static string ShowTotalVolume {
            get {
                return ResourceManager.GetString("ShowTotalVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show TPO poc.
        /// </summary>
        public static string ShowTPOPoc {
            get {
                return ResourceManager.GetString("ShowTPOPoc");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show unvailable rows.
        /// </summary>
        public static string ShowUnvailableRows {
            get {
                return ResourceManager.GetString("ShowUnvailableRows");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show value.
        /// </summary>
        public static string ShowValue {
            get {
                return ResourceManager.GetString("ShowValue");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show value area.
        /// </summary>
        public static string ShowValueArea {
            get {
                return ResourceManager.GetString("ShowValueArea");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show vert grid.
        /// </summary>
        public static string ShowVertGrid {
            get {
                return ResourceManager.GetString("ShowVertGrid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show volume.
        /// </summary>
        public static string ShowVolume {
            get {
                return ResourceManager.GetString("ShowVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show yesterdays median.
        /// </summary>
        public static string ShowYesterdaysMedian {
            get {
                return ResourceManager.GetString("ShowYesterdaysMedian");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simple order entry.
        /// </summary>
        public static string SimpleOrderEntry {
            get {
                return ResourceManager.GetString("SimpleOrderEntry");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simple order entry description.
        /// </summary>
        public static string SimpleOrderEntryDescription {
            get {
                return ResourceManager.GetString("SimpleOrderEntryDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Single prints.
        /// </summary>
        public static string SinglePrints {
            get {
                return ResourceManager.GetString("SinglePrints");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        public static string Size {
            get {
                return ResourceManager.GetString("Size");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Skip all.
        /// </summary>
        public static string SkipAll {
            get {
                return ResourceManager.GetString("SkipAll");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Skip loading.
        /// </summary>
        public static string SkipLoading {
            get {
                return ResourceManager.GetString("SkipLoading");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Skipped load panels.
        /// </summary>
        public static string SkippedLoadPanels {
            get {
                return ResourceManager.GetString("SkippedLoadPanels");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Slippage.
        /// </summary>
        public static string Slippage {
            get {
                return ResourceManager.GetString("Slippage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SMA color.
        /// </summary>
        public static string SMAColor {
            get {
                return ResourceManager.GetString("SMAColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SMA period.
        /// </summary>
        public static string SMAPeriod {
            get {
                return ResourceManager.GetString("SMAPeriod");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM basic.
        /// </summary>
        public static string SmartDOMBasic {
            get {
                return ResourceManager.GetString("SmartDOMBasic");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM basic description.
        /// </summary>
        public static string SmartDOMBasicDescription {
            get {
                return ResourceManager.GetString("SmartDOMBasicDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM basic extended.
        /// </summary>
        public static string SmartDOMBasicExtended {
            get {
                return ResourceManager.GetString("SmartDOMBasicExtended");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM basic extended description.
        /// </summary>
        public static string SmartDOMBasicExtendedDescription {
            get {
                return ResourceManager.GetString("SmartDOMBasicExtendedDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM custom FPS.
        /// </summary>
        public static string SmartDOMCustomFPS {
            get {
                return ResourceManager.GetString("SmartDOMCustomFPS");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM custom FPS description.
        /// </summary>
        public static string SmartDOMCustomFPSDescription {
            get {
                return ResourceManager.GetString("SmartDOMCustomFPSDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM dark.
        /// </summary>
        public static string SmartDOMDark {
            get {
                return ResourceManager.GetString("SmartDOMDark");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM dark extended.
        /// </summary>
        public static string SmartDOMDarkExtended {
            get {
                return ResourceManager.GetString("SmartDOMDarkExtended");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM dark extended description.
        /// </summary>
        public static string SmartDOMDarkExtendedDescription {
            get {
                return ResourceManager.GetString("SmartDOMDarkExtendedDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM dark wint notes.
        /// </summary>
        public static string SmartDOMDarkWintNotes {
            get {
                return ResourceManager.GetString("SmartDOMDarkWintNotes");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM dark wint notes description.
        /// </summary>
        public static string SmartDOMDarkWintNotesDescription {
            get {
                return ResourceManager.GetString("SmartDOMDarkWintNotesDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM darl description.
        /// </summary>
        public static string SmartDOMDarlDescription {
            get {
                return ResourceManager.GetString("SmartDOMDarlDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM gray.
        /// </summary>
        public static string SmartDOMGray {
            get {
                return ResourceManager.GetString("SmartDOMGray");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM gray description.
        /// </summary>
        public static string SmartDOMGrayDescription {
            get {
                return ResourceManager.GetString("SmartDOMGrayDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart dom hot keys.
        /// </summary>
        public static string SmartDomHotKeys {
            get {
                return ResourceManager.GetString("SmartDomHotKeys");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM light.
        /// </summary>
        public static string SmartDOMLight {
            get {
                return ResourceManager.GetString("SmartDOMLight");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM light description.
        /// </summary>
        public static string SmartDOMLightDescription {
            get {
                return ResourceManager.GetString("SmartDOMLightDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM light extended.
        /// </summary>
        public static string SmartDOMLightExtended {
            get {
                return ResourceManager.GetString("SmartDOMLightExtended");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM light extended description.
        /// </summary>
        public static string SmartDOMLightExtendedDescription {
            get {
                return ResourceManager.GetString("SmartDOMLightExtendedDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM menu.
        /// </summary>
        public static string SmartDOMMenu {
            get {
                return ResourceManager.GetString("SmartDOMMenu");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM settings.
        /// </summary>
        public static string SmartDOMSettings {
            get {
                return ResourceManager.GetString("SmartDOMSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DOM title.
        /// </summary>
        public static string SmartDOMTitle {
            get {
                return ResourceManager.GetString("SmartDOMTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DON light bid ask.
        /// </summary>
        public static string SmartDONLightBidAsk {
            get {
                return ResourceManager.GetString("SmartDONLightBidAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart DON light bid ask description.
        /// </summary>
        public static string SmartDONLightBidAskDescription {
            get {
                return ResourceManager.GetString("SmartDONLightBidAskDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tape basic description.
        /// </summary>
        public static string SmartTapeBasicDescription {
            get {
                return ResourceManager.GetString("SmartTapeBasicDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tape colors.
        /// </summary>
        public static string SmartTapeColors {
            get {
                return ResourceManager.GetString("SmartTapeColors");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tape font.
        /// </summary>
        public static string SmartTapeFont {
            get {
                return ResourceManager.GetString("SmartTapeFont");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tape menu.
        /// </summary>
        public static string SmartTapeMenu {
            get {
                return ResourceManager.GetString("SmartTapeMenu");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tape menu description.
        /// </summary>
        public static string SmartTapeMenuDescription {
            get {
                return ResourceManager.GetString("SmartTapeMenuDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tape panel title.
        /// </summary>
        public static string SmartTapePanelTitle {
            get {
                return ResourceManager.GetString("SmartTapePanelTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tape separated trades.
        /// </summary>
        public static string SmartTapeSeparatedTrades {
            get {
                return ResourceManager.GetString("SmartTapeSeparatedTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tape separated trades description.
        /// </summary>
        public static string SmartTapeSeparatedTradesDescription {
            get {
                return ResourceManager.GetString("SmartTapeSeparatedTradesDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tape settings title.
        /// </summary>
        public static string SmartTapeSettingsTitle {
            get {
                return ResourceManager.GetString("SmartTapeSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tape title.
        /// </summary>
        public static string SmartTapeTitle {
            get {
                return ResourceManager.GetString("SmartTapeTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smart tepe basic.
        /// </summary>
        public static string SmartTepeBasic {
            get {
                return ResourceManager.GetString("SmartTepeBasic");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smoothing.
        /// </summary>
        public static string Smoothing {
            get {
                return ResourceManager.GetString("Smoothing");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Smoothing mode.
        /// </summary>
        public static string SmoothingMode {
            get {
                return ResourceManager.GetString("SmoothingMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Snapshot already exists message.
        /// </summary>
        public static string SnapshotAlreadyExistsMessage {
            get {
                return ResourceManager.GetString("SnapshotAlreadyExistsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Snapshot name.
        /// </summary>
        public static string SnapshotName {
            get {
                return ResourceManager.GetString("SnapshotName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Solid.
        /// </summary>
        public static string Solid {
            get {
                return ResourceManager.GetString("Solid");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Solid color.
        /// </summary>
        public static string SolidColor {
            get {
                return ResourceManager.GetString("SolidColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Some trades have zero price.
        /// </summary>
        public static string SomeTradesHaveZeroPrice {
            get {
                return ResourceManager.GetString("SomeTradesHaveZeroPrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Some trades have zero volume.
        /// </summary>
        public static string SomeTradesHaveZeroVolume {
            get {
                return ResourceManager.GetString("SomeTradesHaveZeroVolume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sound file.
        /// </summary>
        public static string SoundFile {
            get {
                return ResourceManager.GetString("SoundFile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sounds settings title.
        /// </summary>
        public static string SoundsSettingsTitle {
            get {
                return ResourceManager.GetString("SoundsSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Source code pro bold.
        /// </summary>
        public static string SourceCodeProBold {
            get {
                return ResourceManager.GetString("SourceCodeProBold");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spacing.
        /// </summary>
        public static string Spacing {
            get {
                return ResourceManager.GetString("Spacing");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Speed color.
        /// </summary>
        public static string SpeedColor {
            get {
                return ResourceManager.GetString("SpeedColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Speed interval.
        /// </summary>
        public static string SpeedInterval {
            get {
                return ResourceManager.GetString("SpeedInterval");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Split periods.
        /// </summary>
        public static string SplitPeriods {
            get {
                return ResourceManager.GetString("SplitPeriods");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spot.
        /// </summary>
        public static string Spot {
            get {
                return ResourceManager.GetString("Spot");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Square txt.
        /// </summary>
        public static string SquareTxt {
            get {
                return ResourceManager.GetString("SquareTxt");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stable message.
        /// </summary>
        public static string StableMessage {
            get {
                return ResourceManager.GetString("StableMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stable message ending.
        /// </summary>
        public static string StableMessageEnding {
            get {
                return ResourceManager.GetString("StableMessageEnding");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start.
        /// </summary>
        public static string Start {
            get {
                return ResourceManager.GetString("Start");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start day.
        /// </summary>
        public static string StartDay {
            get {
                return ResourceManager.GetString("StartDay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start day description.
        /// </summary>
        public static string StartDayDescription {
            get {
                return ResourceManager.GetString("StartDayDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start day greater end day.
        /// </summary>
        public static string StartDayGreaterEndDay {
            get {
                return ResourceManager.GetString("StartDayGreaterEndDay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start line as arrow.
        /// </summary>
        public static string StartLineAsArrow {
            get {
                return ResourceManager.GetString("StartLineAsArrow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start time.
        /// </summary>
        public static string StartTime {
            get {
                return ResourceManager.GetString("StartTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start time description.
        /// </summary>
        public static string StartTimeDescription {
            get {
                return ResourceManager.GetString("StartTimeDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to State color.
        /// </summary>
        public static string StateColor {
            get {
                return ResourceManager.GetString("StateColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Statistics.
        /// </summary>
        public static string Statistics {
            get {
                return ResourceManager.GetString("Statistics");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Statistics file filter.
        /// </summary>
        public static string StatisticsFileFilter {
            get {
                return ResourceManager.GetString("StatisticsFileFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Statistics long.
        /// </summary>
        public static string StatisticsLong {
            get {
                return ResourceManager.GetString("StatisticsLong");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Statistics parameter.
        /// </summary>
        public static string StatisticsParameter {
            get {
                return ResourceManager.GetString("StatisticsParameter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Statistics short.
        /// </summary>
        public static string StatisticsShort {
            get {
                return ResourceManager.GetString("StatisticsShort");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Statistics total.
        /// </summary>
        public static string StatisticsTotal {
            get {
                return ResourceManager.GetString("StatisticsTotal");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stddev.
        /// </summary>
        public static string Stddev {
            get {
                return ResourceManager.GetString("Stddev");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stock trading.
        /// </summary>
        public static string StockTrading {
            get {
                return ResourceManager.GetString("StockTrading");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        public static string Stop {
            get {
                return ResourceManager.GetString("Stop");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stopas stop limit.
        /// </summary>
        public static string StopasStopLimit {
            get {
                return ResourceManager.GetString("StopasStopLimit");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop color.
        /// </summary>
        public static string StopColor {
            get {
                return ResourceManager.GetString("StopColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop limit.
        /// </summary>
        public static string StopLimit {
            get {
                return ResourceManager.GetString("StopLimit");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop limit slippage.
        /// </summary>
        public static string StopLimitSlippage {
            get {
                return ResourceManager.GetString("StopLimitSlippage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop loss.
        /// </summary>
        public static string StopLoss {
            get {
                return ResourceManager.GetString("StopLoss");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop market replay.
        /// </summary>
        public static string StopMarketReplay {
            get {
                return ResourceManager.GetString("StopMarketReplay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop mode.
        /// </summary>
        public static string StopMode {
            get {
                return ResourceManager.GetString("StopMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop order filled sound.
        /// </summary>
        public static string StopOrderFilledSound {
            get {
                return ResourceManager.GetString("StopOrderFilledSound");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop order safe spread.
        /// </summary>
        public static string StopOrderSafeSpread {
            get {
                return ResourceManager.GetString("StopOrderSafeSpread");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop order safe spread description.
        /// </summary>
        public static string StopOrderSafeSpreadDescription {
            get {
                return ResourceManager.GetString("StopOrderSafeSpreadDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop order safe spread type.
        /// </summary>
        public static string StopOrderSafeSpreadType {
            get {
                return ResourceManager.GetString("StopOrderSafeSpreadType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop orders agreement.
        /// </summary>
        public static string StopOrdersAgreement {
            get {
                return ResourceManager.GetString("StopOrdersAgreement");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop orders mode.
        /// </summary>
        public static string StopOrdersMode {
            get {
                return ResourceManager.GetString("StopOrdersMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop orders refresh.
        /// </summary>
        public static string StopOrdersRefresh {
            get {
                return ResourceManager.GetString("StopOrdersRefresh");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop price.
        /// </summary>
        public static string StopPrice {
            get {
                return ResourceManager.GetString("StopPrice");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategies.
        /// </summary>
        public static string Strategies {
            get {
                return ResourceManager.GetString("Strategies");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategy activated message.
        /// </summary>
        public static string StrategyActivatedMessage {
            get {
                return ResourceManager.GetString("StrategyActivatedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategy activated short.
        /// </summary>
        public static string StrategyActivatedShort {
            get {
                return ResourceManager.GetString("StrategyActivatedShort");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategy activate with active orders warning.
        /// </summary>
        public static string StrategyActivateWithActiveOrdersWarning {
            get {
                return ResourceManager.GetString("StrategyActivateWithActiveOrdersWarning");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategy started message.
        /// </summary>
        public static string StrategyStartedMessage {
            get {
                return ResourceManager.GetString("StrategyStartedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategy started short.
        /// </summary>
        public static string StrategyStartedShort {
            get {
                return ResourceManager.GetString("StrategyStartedShort");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategy stopped message.
        /// </summary>
        public static string StrategyStoppedMessage {
            get {
                return ResourceManager.GetString("StrategyStoppedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategy stopped short.
        /// </summary>
        public static string StrategyStoppedShort {
            get {
                return ResourceManager.GetString("StrategyStoppedShort");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategy suspended message.
        /// </summary>
        public static string StrategySuspendedMessage {
            get {
                return ResourceManager.GetString("StrategySuspendedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategy suspended short.
        /// </summary>
        public static string StrategySuspendedShort {
            get {
                return ResourceManager.GetString("StrategySuspendedShort");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Strategy template settings title.
        /// </summary>
        public static string StrategyTemplateSettingsTitle {
            get {
                return ResourceManager.GetString("StrategyTemplateSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Subaccount.
        /// </summary>
        public static string Subaccount {
            get {
                return ResourceManager.GetString("Subaccount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Subaccount description.
        /// </summary>
        public static string SubaccountDescription {
            get {
                return ResourceManager.GetString("SubaccountDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sub period.
        /// </summary>
        public static string SubPeriod {
            get {
                return ResourceManager.GetString("SubPeriod");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sub periods.
        /// </summary>
        public static string SubPeriods {
            get {
                return ResourceManager.GetString("SubPeriods");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sunday.
        /// </summary>
        public static string Sunday {
            get {
                return ResourceManager.GetString("Sunday");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Support email.
        /// </summary>
        public static string SupportEmail {
            get {
                return ResourceManager.GetString("SupportEmail");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Support telegram.
        /// </summary>
        public static string SupportTelegram {
            get {
                return ResourceManager.GetString("SupportTelegram");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tape colors.
        /// </summary>
        public static string TapeColors {
            get {
                return ResourceManager.GetString("TapeColors");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tape filter 1 category.
        /// </summary>
        public static string TapeFilter1Category {
            get {
                return ResourceManager.GetString("TapeFilter1Category");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tape filter 2 category.
        /// </summary>
        public static string TapeFilter2Category {
            get {
                return ResourceManager.GetString("TapeFilter2Category");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tape filter 3 category.
        /// </summary>
        public static string TapeFilter3Category {
            get {
                return ResourceManager.GetString("TapeFilter3Category");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tape filter 4 category.
        /// </summary>
        public static string TapeFilter4Category {
            get {
                return ResourceManager.GetString("TapeFilter4Category");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tape font.
        /// </summary>
        public static string TapeFont {
            get {
                return ResourceManager.GetString("TapeFont");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tape mode.
        /// </summary>
        public static string TapeMode {
            get {
                return ResourceManager.GetString("TapeMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tape other parameters.
        /// </summary>
        public static string TapeOtherParameters {
            get {
                return ResourceManager.GetString("TapeOtherParameters");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Target.
        /// </summary>
        public static string Target {
            get {
                return ResourceManager.GetString("Target");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Telegram chat id.
        /// </summary>
        public static string TelegramChatId {
            get {
                return ResourceManager.GetString("TelegramChatId");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Telegram chat id description.
        /// </summary>
        public static string TelegramChatIdDescription {
            get {
                return ResourceManager.GetString("TelegramChatIdDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template.
        /// </summary>
        public static string Template {
            get {
                return ResourceManager.GetString("Template");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template already exists message.
        /// </summary>
        public static string TemplateAlreadyExistsMessage {
            get {
                return ResourceManager.GetString("TemplateAlreadyExistsMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template file damaged.
        /// </summary>
        public static string TemplateFileDamaged {
            get {
                return ResourceManager.GetString("TemplateFileDamaged");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template file demaged.
        /// </summary>
        public static string TemplateFileDemaged {
            get {
                return ResourceManager.GetString("TemplateFileDemaged");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template file is not snapshot.
        /// </summary>
        public static string TemplateFileIsNotSnapshot {
            get {
                return ResourceManager.GetString("TemplateFileIsNotSnapshot");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template file is not template.
        /// </summary>
        public static string TemplateFileIsNotTemplate {
            get {
                return ResourceManager.GetString("TemplateFileIsNotTemplate");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template name.
        /// </summary>
        public static string TemplateName {
            get {
                return ResourceManager.GetString("TemplateName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template name dialog title.
        /// </summary>
        public static string TemplateNameDialogTitle {
            get {
                return ResourceManager.GetString("TemplateNameDialogTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template name dialog watermark.
        /// </summary>
        public static string TemplateNameDialogWatermark {
            get {
                return ResourceManager.GetString("TemplateNameDialogWatermark");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Templates.
        /// </summary>
        public static string Templates {
            get {
                return ResourceManager.GetString("Templates");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Templates title.
        /// </summary>
        public static string TemplatesTitle {
            get {
                return ResourceManager.GetString("TemplatesTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Terminal settings.
        /// </summary>
        public static string TerminalSettings {
            get {
                return ResourceManager.GetString("TerminalSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text.
        /// </summary>
        public static string Text {
            get {
                return ResourceManager.GetString("Text");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text alignment.
        /// </summary>
        public static string TextAlignment {
            get {
                return ResourceManager.GetString("TextAlignment");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text color.
        /// </summary>
        public static string TextColor {
            get {
                return ResourceManager.GetString("TextColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text color profile.
        /// </summary>
        public static string TextColorProfile {
            get {
                return ResourceManager.GetString("TextColorProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text label.
        /// </summary>
        public static string TextLabel {
            get {
                return ResourceManager.GetString("TextLabel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text location.
        /// </summary>
        public static string TextLocation {
            get {
                return ResourceManager.GetString("TextLocation");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text position.
        /// </summary>
        public static string TextPosition {
            get {
                return ResourceManager.GetString("TextPosition");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text size.
        /// </summary>
        public static string TextSize {
            get {
                return ResourceManager.GetString("TextSize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text txt.
        /// </summary>
        public static string TextTxt {
            get {
                return ResourceManager.GetString("TextTxt");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Thanks for feedback.
        /// </summary>
        public static string ThanksForFeedback {
            get {
                return ResourceManager.GetString("ThanksForFeedback");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The request execution will be slowed.
        /// </summary>
        public static string TheRequestExecutionWillBeSlowed {
            get {
                return ResourceManager.GetString("TheRequestExecutionWillBeSlowed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The request has been skipped.
        /// </summary>
        public static string TheRequestHasBeenSkipped {
            get {
                return ResourceManager.GetString("TheRequestHasBeenSkipped");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The request will be skipped.
        /// </summary>
        public static string TheRequestWillBeSkipped {
            get {
                return ResourceManager.GetString("TheRequestWillBeSkipped");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The request will be slowed.
        /// </summary>
        public static string TheRequestWillBeSlowed {
            get {
                return ResourceManager.GetString("TheRequestWillBeSlowed");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Thursday.
        /// </summary>
        public static string Thursday {
            get {
                return ResourceManager.GetString("Thursday");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tick chart.
        /// </summary>
        public static string TickChart {
            get {
                return ResourceManager.GetString("TickChart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tick chart description.
        /// </summary>
        public static string TickChartDescription {
            get {
                return ResourceManager.GetString("TickChartDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tick reversal.
        /// </summary>
        public static string TickReversal {
            get {
                return ResourceManager.GetString("TickReversal");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ticks.
        /// </summary>
        public static string Ticks {
            get {
                return ResourceManager.GetString("Ticks");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ticks count.
        /// </summary>
        public static string TicksCount {
            get {
                return ResourceManager.GetString("TicksCount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ticks option.
        /// </summary>
        public static string TicksOption {
            get {
                return ResourceManager.GetString("TicksOption");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ticks PnL.
        /// </summary>
        public static string TicksPnL {
            get {
                return ResourceManager.GetString("TicksPnL");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tick trend.
        /// </summary>
        public static string TickTrend {
            get {
                return ResourceManager.GetString("TickTrend");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        public static string Time {
            get {
                return ResourceManager.GetString("Time");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time filter.
        /// </summary>
        public static string TimeFilter {
            get {
                return ResourceManager.GetString("TimeFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time filter sec.
        /// </summary>
        public static string TimeFilterSec {
            get {
                return ResourceManager.GetString("TimeFilterSec");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time filtration.
        /// </summary>
        public static string TimeFiltration {
            get {
                return ResourceManager.GetString("TimeFiltration");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time format.
        /// </summary>
        public static string TimeFormat {
            get {
                return ResourceManager.GetString("TimeFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time frame.
        /// </summary>
        public static string TimeFrame {
            get {
                return ResourceManager.GetString("TimeFrame");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time from.
        /// </summary>
        public static string TimeFrom {
            get {
                return ResourceManager.GetString("TimeFrom");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time histogram.
        /// </summary>
        public static string TimeHistogram {
            get {
                return ResourceManager.GetString("TimeHistogram");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time proportion.
        /// </summary>
        public static string TimeProportion {
            get {
                return ResourceManager.GetString("TimeProportion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time settings.
        /// </summary>
        public static string TimeSettings {
            get {
                return ResourceManager.GetString("TimeSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time to.
        /// </summary>
        public static string TimeTo {
            get {
                return ResourceManager.GetString("TimeTo");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time to end of candle.
        /// </summary>
        public static string TimeToEndOfCandle {
            get {
                return ResourceManager.GetString("TimeToEndOfCandle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time zone.
        /// </summary>
        public static string TimeZone {
            get {
                return ResourceManager.GetString("TimeZone");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to To date less from date error mesage.
        /// </summary>
        public static string ToDateLessFromDateErrorMesage {
            get {
                return ResourceManager.GetString("ToDateLessFromDateErrorMesage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Top center.
        /// </summary>
        public static string TopCenter {
            get {
                return ResourceManager.GetString("TopCenter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Top left.
        /// </summary>
        public static string TopLeft {
            get {
                return ResourceManager.GetString("TopLeft");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Top right.
        /// </summary>
        public static string TopRight {
            get {
                return ResourceManager.GetString("TopRight");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Total volume format.
        /// </summary>
        public static string TotalVolumeFormat {
            get {
                return ResourceManager.GetString("TotalVolumeFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPO.
        /// </summary>
        public static string TPO {
            get {
                return ResourceManager.GetString("TPO");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPO and profile.
        /// </summary>
        public static string TPOAndProfile {
            get {
                return ResourceManager.GetString("TPOAndProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPO and profile description.
        /// </summary>
        public static string TPOAndProfileDescription {
            get {
                return ResourceManager.GetString("TPOAndProfileDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPO and profile full description.
        /// </summary>
        public static string TPOAndProfileFullDescription {
            get {
                return ResourceManager.GetString("TPOAndProfileFullDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPO and volume profile.
        /// </summary>
        public static string TPOAndVolumeProfile {
            get {
                return ResourceManager.GetString("TPOAndVolumeProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPO chars.
        /// </summary>
        public static string TPOChars {
            get {
                return ResourceManager.GetString("TPOChars");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPO color mode.
        /// </summary>
        public static string TPOColorMode {
            get {
                return ResourceManager.GetString("TPOColorMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPO poc.
        /// </summary>
        public static string TPOPoc {
            get {
                return ResourceManager.GetString("TPOPoc");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPO poc color.
        /// </summary>
        public static string TPOPocColor {
            get {
                return ResourceManager.GetString("TPOPocColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPOVA color.
        /// </summary>
        public static string TPOVAColor {
            get {
                return ResourceManager.GetString("TPOVAColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TPO value area.
        /// </summary>
        public static string TPOValueArea {
            get {
                return ResourceManager.GetString("TPOValueArea");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trade.
        /// </summary>
        public static string Trade {
            get {
                return ResourceManager.GetString("Trade");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trades.
        /// </summary>
        public static string Trades {
            get {
                return ResourceManager.GetString("Trades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trades count format.
        /// </summary>
        public static string TradesCountFormat {
            get {
                return ResourceManager.GetString("TradesCountFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trades filter.
        /// </summary>
        public static string TradesFilter {
            get {
                return ResourceManager.GetString("TradesFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trades histogram.
        /// </summary>
        public static string TradesHistogram {
            get {
                return ResourceManager.GetString("TradesHistogram");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trades not used in statistics calculation.
        /// </summary>
        public static string TradesNotUsedInStatisticsCalculation {
            get {
                return ResourceManager.GetString("TradesNotUsedInStatisticsCalculation");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trades proportion.
        /// </summary>
        public static string TradesProportion {
            get {
                return ResourceManager.GetString("TradesProportion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trade type.
        /// </summary>
        public static string TradeType {
            get {
                return ResourceManager.GetString("TradeType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trading.
        /// </summary>
        public static string Trading {
            get {
                return ResourceManager.GetString("Trading");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trading chart.
        /// </summary>
        public static string TradingChart {
            get {
                return ResourceManager.GetString("TradingChart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trading from chart mode.
        /// </summary>
        public static string TradingFromChartMode {
            get {
                return ResourceManager.GetString("TradingFromChartMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trading from chart mode auto.
        /// </summary>
        public static string TradingFromChartModeAuto {
            get {
                return ResourceManager.GetString("TradingFromChartModeAuto");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trading is locked message.
        /// </summary>
        public static string TradingIsLockedMessage {
            get {
                return ResourceManager.GetString("TradingIsLockedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trading settings.
        /// </summary>
        public static string TradingSettings {
            get {
                return ResourceManager.GetString("TradingSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq account type.
        /// </summary>
        public static string TransaqAccountType {
            get {
                return ResourceManager.GetString("TransaqAccountType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector display name.
        /// </summary>
        public static string TransaqConnectorDisplayName {
            get {
                return ResourceManager.GetString("TransaqConnectorDisplayName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector endpoint armscg.
        /// </summary>
        public static string TransaqConnectorEndpointArmscg {
            get {
                return ResourceManager.GetString("TransaqConnectorEndpointArmscg");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector endpoint BCS.
        /// </summary>
        public static string TransaqConnectorEndpointBCS {
            get {
                return ResourceManager.GetString("TransaqConnectorEndpointBCS");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector endpoint companies.
        /// </summary>
        public static string TransaqConnectorEndpointCompanies {
            get {
                return ResourceManager.GetString("TransaqConnectorEndpointCompanies");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector endpoint freedom finance.
        /// </summary>
        public static string TransaqConnectorEndpointFreedomFinance {
            get {
                return ResourceManager.GetString("TransaqConnectorEndpointFreedomFinance");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector endpoint investor space.
        /// </summary>
        public static string TransaqConnectorEndpointInvestorSpace {
            get {
                return ResourceManager.GetString("TransaqConnectorEndpointInvestorSpace");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector endpoint octans.
        /// </summary>
        public static string TransaqConnectorEndpointOctans {
            get {
                return ResourceManager.GetString("TransaqConnectorEndpointOctans");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector endpoint opengate.
        /// </summary>
        public static string TransaqConnectorEndpointOpengate {
            get {
                return ResourceManager.GetString("TransaqConnectorEndpointOpengate");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector endpoint promselstroy bank.
        /// </summary>
        public static string TransaqConnectorEndpointPromselstroyBank {
            get {
                return ResourceManager.GetString("TransaqConnectorEndpointPromselstroyBank");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector id.
        /// </summary>
        public static string TransaqConnectorId {
            get {
                return ResourceManager.GetString("TransaqConnectorId");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq connector service name.
        /// </summary>
        public static string TransaqConnectorServiceName {
            get {
                return ResourceManager.GetString("TransaqConnectorServiceName");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq logging level.
        /// </summary>
        public static string TransaqLoggingLevel {
            get {
                return ResourceManager.GetString("TransaqLoggingLevel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transaq use credit for forts.
        /// </summary>
        public static string TransaqUseCreditForForts {
            get {
                return ResourceManager.GetString("TransaqUseCreditForForts");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transparency.
        /// </summary>
        public static string Transparency {
            get {
                return ResourceManager.GetString("Transparency");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transparentcandles.
        /// </summary>
        public static string Transparentcandles {
            get {
                return ResourceManager.GetString("Transparentcandles");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Trend line.
        /// </summary>
        public static string TrendLine {
            get {
                return ResourceManager.GetString("TrendLine");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Triangle.
        /// </summary>
        public static string Triangle {
            get {
                return ResourceManager.GetString("Triangle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tuesday.
        /// </summary>
        public static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        public static string Type {
            get {
                return ResourceManager.GetString("Type");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Undefined.
        /// </summary>
        public static string Undefined {
            get {
                return ResourceManager.GetString("Undefined");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Undo.
        /// </summary>
        public static string Undo {
            get {
                return ResourceManager.GetString("Undo");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown connector.
        /// </summary>
        public static string UnknownConnector {
            get {
                return ResourceManager.GetString("UnknownConnector");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown workspace.
        /// </summary>
        public static string UnknownWorkspace {
            get {
                return ResourceManager.GetString("UnknownWorkspace");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unkown trading direction.
        /// </summary>
        public static string UnkownTradingDirection {
            get {
                return ResourceManager.GetString("UnkownTradingDirection");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unlimited.
        /// </summary>
        public static string Unlimited {
            get {
                return ResourceManager.GetString("Unlimited");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Untitle.
        /// </summary>
        public static string Untitle {
            get {
                return ResourceManager.GetString("Untitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unvailable row font color.
        /// </summary>
        public static string UnvailableRowFontColor {
            get {
                return ResourceManager.GetString("UnvailableRowFontColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Up arrow.
        /// </summary>
        public static string UpArrow {
            get {
                return ResourceManager.GetString("UpArrow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Up bar color.
        /// </summary>
        public static string UpBarColor {
            get {
                return ResourceManager.GetString("UpBarColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Up candle.
        /// </summary>
        public static string UpCandle {
            get {
                return ResourceManager.GetString("UpCandle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Up candle color.
        /// </summary>
        public static string UpCandleColor {
            get {
                return ResourceManager.GetString("UpCandleColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Up color.
        /// </summary>
        public static string UpColor {
            get {
                return ResourceManager.GetString("UpColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update interval.
        /// </summary>
        public static string UpdateInterval {
            get {
                return ResourceManager.GetString("UpdateInterval");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update intervals.
        /// </summary>
        public static string UpdateIntervals {
            get {
                return ResourceManager.GetString("UpdateIntervals");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update later button.
        /// </summary>
        public static string UpdateLaterButton {
            get {
                return ResourceManager.GetString("UpdateLaterButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update now button.
        /// </summary>
        public static string UpdateNowButton {
            get {
                return ResourceManager.GetString("UpdateNowButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update rate.
        /// </summary>
        public static string UpdateRate {
            get {
                return ResourceManager.GetString("UpdateRate");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update rate high.
        /// </summary>
        public static string UpdateRateHigh {
            get {
                return ResourceManager.GetString("UpdateRateHigh");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update rate low.
        /// </summary>
        public static string UpdateRateLow {
            get {
                return ResourceManager.GetString("UpdateRateLow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update rate medium.
        /// </summary>
        public static string UpdateRateMedium {
            get {
                return ResourceManager.GetString("UpdateRateMedium");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Upper cut off.
        /// </summary>
        public static string UpperCutOff {
            get {
                return ResourceManager.GetString("UpperCutOff");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Upper cut off description.
        /// </summary>
        public static string UpperCutOffDescription {
            get {
                return ResourceManager.GetString("UpperCutOffDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Upper cut off description heatmap.
        /// </summary>
        public static string UpperCutOffDescriptionHeatmap {
            get {
                return ResourceManager.GetString("UpperCutOffDescriptionHeatmap");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Upper wick.
        /// </summary>
        public static string UpperWick {
            get {
                return ResourceManager.GetString("UpperWick");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Up speed market replay.
        /// </summary>
        public static string UpSpeedMarketReplay {
            get {
                return ResourceManager.GetString("UpSpeedMarketReplay");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Up tick background.
        /// </summary>
        public static string UpTickBackground {
            get {
                return ResourceManager.GetString("UpTickBackground");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Up tick text.
        /// </summary>
        public static string UpTickText {
            get {
                return ResourceManager.GetString("UpTickText");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use alert.
        /// </summary>
        public static string UseAlert {
            get {
                return ResourceManager.GetString("UseAlert");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use alerts.
        /// </summary>
        public static string UseAlerts {
            get {
                return ResourceManager.GetString("UseAlerts");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use alternate endpoint bybit description.
        /// </summary>
        public static string UseAlternateEndpointBybitDescription {
            get {
                return ResourceManager.GetString("UseAlternateEndpointBybitDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use auto clear.
        /// </summary>
        public static string UseAutoClear {
            get {
                return ResourceManager.GetString("UseAutoClear");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use auto size.
        /// </summary>
        public static string UseAutoSize {
            get {
                return ResourceManager.GetString("UseAutoSize");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use custom update intervals.
        /// </summary>
        public static string UseCustomUpdateIntervals {
            get {
                return ResourceManager.GetString("UseCustomUpdateIntervals");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use custom update intervals description.
        /// </summary>
        public static string UseCustomUpdateIntervalsDescription {
            get {
                return ResourceManager.GetString("UseCustomUpdateIntervalsDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use futures account.
        /// </summary>
        public static string UseFuturesAccount {
            get {
                return ResourceManager.GetString("UseFuturesAccount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use futures testnet description.
        /// </summary>
        public static string UseFuturesTestnetDescription {
            get {
                return ResourceManager.GetString("UseFuturesTestnetDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use internal router.
        /// </summary>
        public static string UseInternalRouter {
            get {
                return ResourceManager.GetString("UseInternalRouter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use margin account.
        /// </summary>
        public static string UseMarginAccount {
            get {
                return ResourceManager.GetString("UseMarginAccount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use micex threads.
        /// </summary>
        public static string UseMicexThreads {
            get {
                return ResourceManager.GetString("UseMicexThreads");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use order log.
        /// </summary>
        public static string UseOrderLog {
            get {
                return ResourceManager.GetString("UseOrderLog");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use proportion.
        /// </summary>
        public static string UseProportion {
            get {
                return ResourceManager.GetString("UseProportion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use reset.
        /// </summary>
        public static string UseReset {
            get {
                return ResourceManager.GetString("UseReset");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use session time.
        /// </summary>
        public static string UseSessionTime {
            get {
                return ResourceManager.GetString("UseSessionTime");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use spot account.
        /// </summary>
        public static string UseSpotAccount {
            get {
                return ResourceManager.GetString("UseSpotAccount");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use spot testnet binance description.
        /// </summary>
        public static string UseSpotTestnetBinanceDescription {
            get {
                return ResourceManager.GetString("UseSpotTestnetBinanceDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Usetest key.
        /// </summary>
        public static string UsetestKey {
            get {
                return ResourceManager.GetString("UsetestKey");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use testnet.
        /// </summary>
        public static string UseTestnet {
            get {
                return ResourceManager.GetString("UseTestnet");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use testnet bybit description.
        /// </summary>
        public static string UseTestnetBybitDescription {
            get {
                return ResourceManager.GetString("UseTestnetBybitDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use time filter.
        /// </summary>
        public static string UseTimeFilter {
            get {
                return ResourceManager.GetString("UseTimeFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use transations.
        /// </summary>
        public static string UseTransations {
            get {
                return ResourceManager.GetString("UseTransations");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vah alert.
        /// </summary>
        public static string VahAlert {
            get {
                return ResourceManager.GetString("VahAlert");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VAH label.
        /// </summary>
        public static string VAHLabel {
            get {
                return ResourceManager.GetString("VAHLabel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Val alert.
        /// </summary>
        public static string ValAlert {
            get {
                return ResourceManager.GetString("ValAlert");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VAL label.
        /// </summary>
        public static string VALLabel {
            get {
                return ResourceManager.GetString("VALLabel");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        public static string Value {
            get {
                return ResourceManager.GetString("Value");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value area profile.
        /// </summary>
        public static string Value_AreaProfile {
            get {
                return ResourceManager.GetString("Value_AreaProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value area.
        /// </summary>
        public static string ValueArea {
            get {
                return ResourceManager.GetString("ValueArea");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value area color.
        /// </summary>
        public static string ValueAreaColor {
            get {
                return ResourceManager.GetString("ValueAreaColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value area lines color.
        /// </summary>
        public static string ValueAreaLinesColor {
            get {
                return ResourceManager.GetString("ValueAreaLinesColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value area percent.
        /// </summary>
        public static string ValueAreaPercent {
            get {
                return ResourceManager.GetString("ValueAreaPercent");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value area transparency.
        /// </summary>
        public static string ValueAreaTransparency {
            get {
                return ResourceManager.GetString("ValueAreaTransparency");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value area visual mode.
        /// </summary>
        public static string ValueAreaVisualMode {
            get {
                return ResourceManager.GetString("ValueAreaVisualMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Values color.
        /// </summary>
        public static string ValuesColor {
            get {
                return ResourceManager.GetString("ValuesColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Var margin.
        /// </summary>
        public static string VarMargin {
            get {
                return ResourceManager.GetString("VarMargin");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Version copy message.
        /// </summary>
        public static string VersionCopyMessage {
            get {
                return ResourceManager.GetString("VersionCopyMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vertical line.
        /// </summary>
        public static string VerticalLine {
            get {
                return ResourceManager.GetString("VerticalLine");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Video adapter.
        /// </summary>
        public static string VideoAdapter {
            get {
                return ResourceManager.GetString("VideoAdapter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visibility.
        /// </summary>
        public static string Visibility {
            get {
                return ResourceManager.GetString("Visibility");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visible.
        /// </summary>
        public static string Visible {
            get {
                return ResourceManager.GetString("Visible");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visible region.
        /// </summary>
        public static string VisibleRegion {
            get {
                return ResourceManager.GetString("VisibleRegion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visible when chart trader is enabled.
        /// </summary>
        public static string VisibleWhenChartTraderIsEnabled {
            get {
                return ResourceManager.GetString("VisibleWhenChartTraderIsEnabled");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visualization.
        /// </summary>
        public static string Visualization {
            get {
                return ResourceManager.GetString("Visualization");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visualization 3.
        /// </summary>
        public static string Visualization3 {
            get {
                return ResourceManager.GetString("Visualization3");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visualization mode.
        /// </summary>
        public static string VisualizationMode {
            get {
                return ResourceManager.GetString("VisualizationMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visual mode.
        /// </summary>
        public static string VisualMode {
            get {
                return ResourceManager.GetString("VisualMode");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visual objects transparency.
        /// </summary>
        public static string VisualObjectsTransparency {
            get {
                return ResourceManager.GetString("VisualObjectsTransparency");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visual settings.
        /// </summary>
        public static string VisualSettings {
            get {
                return ResourceManager.GetString("VisualSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visual settings title.
        /// </summary>
        public static string VisualSettingsTitle {
            get {
                return ResourceManager.GetString("VisualSettingsTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume.
        /// </summary>
        public static string Volume {
            get {
                return ResourceManager.GetString("Volume");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume 1.
        /// </summary>
        public static string Volume1 {
            get {
                return ResourceManager.GetString("Volume1");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume 2.
        /// </summary>
        public static string Volume2 {
            get {
                return ResourceManager.GetString("Volume2");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume 3.
        /// </summary>
        public static string Volume3 {
            get {
                return ResourceManager.GetString("Volume3");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume 4.
        /// </summary>
        public static string Volume4 {
            get {
                return ResourceManager.GetString("Volume4");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume 5.
        /// </summary>
        public static string Volume5 {
            get {
                return ResourceManager.GetString("Volume5");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume and delta.
        /// </summary>
        public static string VolumeAndDelta {
            get {
                return ResourceManager.GetString("VolumeAndDelta");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume and trades.
        /// </summary>
        public static string VolumeAndTrades {
            get {
                return ResourceManager.GetString("VolumeAndTrades");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume filter.
        /// </summary>
        public static string VolumeFilter {
            get {
                return ResourceManager.GetString("VolumeFilter");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume histogram.
        /// </summary>
        public static string VolumeHistogram {
            get {
                return ResourceManager.GetString("VolumeHistogram");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume histograms.
        /// </summary>
        public static string VolumeHistograms {
            get {
                return ResourceManager.GetString("VolumeHistograms");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume histograms description.
        /// </summary>
        public static string VolumeHistogramsDescription {
            get {
                return ResourceManager.GetString("VolumeHistogramsDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume profile.
        /// </summary>
        public static string VolumeProfile {
            get {
                return ResourceManager.GetString("VolumeProfile");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume proportion.
        /// </summary>
        public static string VolumeProportion {
            get {
                return ResourceManager.GetString("VolumeProportion");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume proportioned bid ask.
        /// </summary>
        public static string VolumeProportionedBidAsk {
            get {
                return ResourceManager.GetString("VolumeProportionedBidAsk");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volumes selector.
        /// </summary>
        public static string VolumesSelector {
            get {
                return ResourceManager.GetString("VolumesSelector");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume visualization.
        /// </summary>
        public static string VolumeVisualization {
            get {
                return ResourceManager.GetString("VolumeVisualization");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume visualization type.
        /// </summary>
        public static string VolumeVisualizationType {
            get {
                return ResourceManager.GetString("VolumeVisualizationType");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Waiting responsefromserver.
        /// </summary>
        public static string WaitingResponsefromserver {
            get {
                return ResourceManager.GetString("WaitingResponsefromserver");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wait please.
        /// </summary>
        public static string WaitPlease {
            get {
                return ResourceManager.GetString("WaitPlease");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wait previous platform closing.
        /// </summary>
        public static string WaitPreviousPlatformClosing {
            get {
                return ResourceManager.GetString("WaitPreviousPlatformClosing");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warrning.
        /// </summary>
        public static string Warrning {
            get {
                return ResourceManager.GetString("Warrning");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Watchlist.
        /// </summary>
        public static string Watchlist {
            get {
                return ResourceManager.GetString("Watchlist");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Watchlist menu description.
        /// </summary>
        public static string WatchlistMenuDescription {
            get {
                return ResourceManager.GetString("WatchlistMenuDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Watchlist name description.
        /// </summary>
        public static string WatchlistNameDescription {
            get {
                return ResourceManager.GetString("WatchlistNameDescription");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Watchlist settings.
        /// </summary>
        public static string WatchlistSettings {
            get {
                return ResourceManager.GetString("WatchlistSettings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Watchlist title format.
        /// </summary>
        public static string WatchlistTitleFormat {
            get {
                return ResourceManager.GetString("WatchlistTitleFormat");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wednesday.
        /// </summary>
        public static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Weekly.
        /// </summary>
        public static string Weekly {
            get {
                return ResourceManager.GetString("Weekly");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to What next.
        /// </summary>
        public static string WhatNext {
            get {
                return ResourceManager.GetString("WhatNext");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Whole chart.
        /// </summary>
        public static string WholeChart {
            get {
                return ResourceManager.GetString("WholeChart");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        public static string Width {
            get {
                return ResourceManager.GetString("Width");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Width factor.
        /// </summary>
        public static string WidthFactor {
            get {
                return ResourceManager.GetString("WidthFactor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Widthtoshowtext.
        /// </summary>
        public static string Widthtoshowtext {
            get {
                return ResourceManager.GetString("Widthtoshowtext");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Window title.
        /// </summary>
        public static string WindowTitle {
            get {
                return ResourceManager.GetString("WindowTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Without layout.
        /// </summary>
        public static string WithoutLayout {
            get {
                return ResourceManager.GetString("WithoutLayout");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Working times.
        /// </summary>
        public static string WorkingTimes {
            get {
                return ResourceManager.GetString("WorkingTimes");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Workspace editor title.
        /// </summary>
        public static string WorkspaceEditorTitle {
            get {
                return ResourceManager.GetString("WorkspaceEditorTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Workspace file damaged can load message.
        /// </summary>
        public static string WorkspaceFileDamagedCanLoadMessage {
            get {
                return ResourceManager.GetString("WorkspaceFileDamagedCanLoadMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Workspace file damaged message.
        /// </summary>
        public static string WorkspaceFileDamagedMessage {
            get {
                return ResourceManager.GetString("WorkspaceFileDamagedMessage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Workspace has not supported instruments.
        /// </summary>
        public static string WorkspaceHasNotSupportedInstruments {
            get {
                return ResourceManager.GetString("WorkspaceHasNotSupportedInstruments");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Workspace manage.
        /// </summary>
        public static string WorkspaceManage {
            get {
                return ResourceManager.GetString("WorkspaceManage");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Workspace manager title.
        /// </summary>
        public static string WorkspaceManagerTitle {
            get {
                return ResourceManager.GetString("WorkspaceManagerTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Workspaces title.
        /// </summary>
        public static string WorkspacesTitle {
            get {
                return ResourceManager.GetString("WorkspacesTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yes button.
        /// </summary>
        public static string YesButton {
            get {
                return ResourceManager.GetString("YesButton");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yesterday median color.
        /// </summary>
        public static string YesterdayMedianColor {
            get {
                return ResourceManager.GetString("YesterdayMedianColor");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You have active ATM strategies.
        /// </summary>
        public static string YouHaveActiveATMStrategies {
            get {
                return ResourceManager.GetString("YouHaveActiveATMStrategies");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You have orders.
        /// </summary>
        public static string YouHaveOrders {
            get {
                return ResourceManager.GetString("YouHaveOrders");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Your account is expired.
        /// </summary>
        public static string YourAccountIsExpired {
            get {
                return ResourceManager.GetString("YourAccountIsExpired");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Your account is expired today.
        /// </summary>
        public static string YourAccountIsExpiredToday {
            get {
                return ResourceManager.GetString("YourAccountIsExpiredToday");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Your license already expired.
        /// </summary>
        public static string YourLicenseAlreadyExpired {
            get {
                return ResourceManager.GetString("YourLicenseAlreadyExpired");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You tried to refresh order.
        /// </summary>
        public static string YouTriedToRefreshOrder {
            get {
                return ResourceManager.GetString("YouTriedToRefreshOrder");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zoom.
        /// </summary>
        public static string Zoom {
            get {
                return ResourceManager.GetString("Zoom");
            }
        }
    }
}
