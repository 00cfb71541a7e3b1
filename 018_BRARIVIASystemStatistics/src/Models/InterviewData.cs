/*
 * Holds one client's answers to a questionnaire as plain get/set properties over private fields,
 * on top of whatever shared client data ClientDataBase supplies. The answers fall into groups:
 * markets of interest, analysis methods, where the client heard of the product, trading experience
 * and connector use. Each answer is mostly its own boolean flag, with a free-text string beside
 * the "Other" options. No property validates its value or links it to another, so any mix of flags
 * can be stored, and whoever fills or reads the object must judge whether the mix makes sense.
 */
namespace BRARIVIA.SystemStatistics.Models
{
    public class InterviewData : ClientDataBase
    {
        /// <summary>
        /// Fields are reached only through their matching properties. Until assigned, bools read
        /// false and strings read null, so a new object looks like an interview with every option
        /// unchecked and no text entered.
        /// </summary>
        private string name;
        /// <summary>
        /// IsCanceled and IsFinished are stored separately, and nothing stops both being true or
        /// both being false, so a reader has to decide how each of the four combinations is
        /// treated.
        /// </summary>
        private bool isCanceled;
        private bool isFinished;
        private bool interestMarketUSEUFutures;
        private bool interestMarketCryptoCurrencies;
        private bool interestMarketMOEX;
        private bool interestMarketUSEUStocks;
        private bool interestMarketForex;
        private bool interestMarketOther;
        /// <summary>
        /// Set independently of interestMarketOther: assigning text here does not set the flag, and
        /// clearing the flag does not clear the text.
        /// </summary>
        private string interestMarketOtherValue;
        private bool interestAnalystFootprintClusterCharts;
        private bool interestAnalystTPOMarketProfiles;
        private bool interestAnalystCalbeVan;
        private bool interestAnalystMarketDepthHeatmap;
        private bool interestAnalystCOTReports;
        private bool interestAnalystStandardTechnical;
        private bool interestAnalystDelta;
        private bool interestAnalystPriceAction;
        private bool interestAnalystVolumeSpreadAnalysis;
        private bool interestAnalystOther;
        private string interestAnalystOtherValue;
        private bool fromGoogle;
        private bool fromYouTube;
        private bool fromBannerAd;
        private bool fromEducator;
        private string educatorName;
        private bool fromFacebookInstagram;
        private bool fromTwitter;
        private bool fromTelegram;
        private bool fromOther;
        private string fromOtherValue;
        private bool yearsInTradingLessSixMonth;
        private bool yearsInTradingUpToYear;
        private bool yearsInTradingUpToTwoYear;
        private bool yearsInTradingMoreThreeYear;
        private string cryptoConnectorName;
        private bool isConnectedCrypto;
        private string useuFuturesConnectorName;
        private bool isConnectedUSEUFutures;
        private string moexConnectorName;
        private bool isConnectedMOEX;

        public string Name { get => name; set => name = value; }
        public bool IsCanceled { get => isCanceled; set => isCanceled = value; }
        public bool IsFinished { get => isFinished; set => isFinished = value; }

        #region Market Interest

        /// <summary>
        /// Market flags are independent bools, so several markets, or none, can be true at once.
        /// </summary>
        public bool InterestMarketUSEUFutures { get => interestMarketUSEUFutures; set => interestMarketUSEUFutures = value; }
        public bool InterestMarketCryptoCurrencies { get => interestMarketCryptoCurrencies; set => interestMarketCryptoCurrencies = value; }
        public bool InterestMarketMOEX { get => interestMarketMOEX; set => interestMarketMOEX = value; }
        public bool InterestMarketUSEUStocks { get => interestMarketUSEUStocks; set => interestMarketUSEUStocks = value; }
        public bool InterestMarketForex { get => interestMarketForex; set => interestMarketForex = value; }
        public bool InterestMarketOther { get => interestMarketOther; set => interestMarketOther = value; }
        /// <summary>
        /// May hold text while InterestMarketOther is false, or stay null while it is true.
        /// </summary>
        public string InterestMarketOtherValue { get => interestMarketOtherValue; set => interestMarketOtherValue = value; }

        #endregion

        #region Analyst Interest

        /// <summary>
        /// Analysis-method flags also allow any number of choices at the same time.
        /// </summary>
        public bool InterestAnalystFootprintClusterCharts { get => interestAnalystFootprintClusterCharts; set => interestAnalystFootprintClusterCharts = value; }
        public bool InterestAnalystTPOMarketProfiles { get => interestAnalystTPOMarketProfiles; set => interestAnalystTPOMarketProfiles = value; }
        public bool InterestAnalystCalbeVan { get => interestAnalystCalbeVan; set => interestAnalystCalbeVan = value; }
        public bool InterestAnalystMarketDepthHeatmap { get => interestAnalystMarketDepthHeatmap; set => interestAnalystMarketDepthHeatmap = value; }
        public bool InterestAnalystCOTReports { get => interestAnalystCOTReports; set => interestAnalystCOTReports = value; }
        public bool InterestAnalystStandardTechnical { get => interestAnalystStandardTechnical; set => interestAnalystStandardTechnical = value; }
        public bool InterestAnalystDelta { get => interestAnalystDelta; set => interestAnalystDelta = value; }
        public bool InterestAnalystPriceAction { get => interestAnalystPriceAction; set => interestAnalystPriceAction = value; }
        public bool InterestAnalystVolumeSpreadAnalysis { get => interestAnalystVolumeSpreadAnalysis; set => interestAnalystVolumeSpreadAnalysis = value; }
        public bool InterestAnalystOther { get => interestAnalystOther; set => interestAnalystOther = value; }
        /// <summary>
        /// Only carries text; it is not checked against InterestAnalystOther in either direction.
        /// </summary>
        public string InterestAnalystOtherValue { get => interestAnalystOtherValue; set => interestAnalystOtherValue = value; }

        #endregion

        #region Where From

        /// <summary>
        /// Each source flag is separate, so a client can be recorded as coming from several sources
        /// at once.
        /// </summary>
        public bool FromGoogle { get => fromGoogle; set => fromGoogle = value; }
        public bool FromYouTube { get => fromYouTube; set => fromYouTube = value; }
        public bool FromBannerAd { get => fromBannerAd; set => fromBannerAd = value; }
        public bool FromEducator { get => fromEducator; set => fromEducator = value; }
        /// <summary>
        /// Kept apart from FromEducator, so a name can be present while the flag is false, and the
        /// flag can be true with a null name.
        /// </summary>
        public string EducatorName { get => educatorName; set => educatorName = value; }
        public bool FromFacebookInstagram { get => fromFacebookInstagram; set => fromFacebookInstagram = value; }
        public bool FromTwitter { get => fromTwitter; set => fromTwitter = value; }
        public bool FromTelegram { get => fromTelegram; set => fromTelegram = value; }
        public bool FromOther { get => fromOther; set => fromOther = value; }
        /// <summary>
        /// Paired with FromOther only by convention; neither property updates the other.
        /// </summary>
        public string FromOtherValue { get => fromOtherValue; set => fromOtherValue = value; }

        #endregion

        #region Years in Trading

        /// <summary>
        /// The four experience bands are separate bools rather than one value, so zero, one or
        /// several can be true at the same time, and nothing here picks a single band.
        /// </summary>
        public bool YearsInTradingLessSixMonth { get => yearsInTradingLessSixMonth; set => yearsInTradingLessSixMonth = value; }
        public bool YearsInTradingUpToYear { get => yearsInTradingUpToYear; set => yearsInTradingUpToYear = value; }
        public bool YearsInTradingUpToTwoYear { get => yearsInTradingUpToTwoYear; set => yearsInTradingUpToTwoYear = value; }
        public bool YearsInTradingMoreThreeYear { get => yearsInTradingMoreThreeYear; set => yearsInTradingMoreThreeYear = value; }

        #endregion

        #region Connectors

        /// <summary>
        /// Each connector is described by a name and a connected flag that are set separately, so a
        /// name with a false flag, or a true flag with a null name, can both be stored.
        /// </summary>
        public string CryptoConnectorName { get => cryptoConnectorName; set => cryptoConnectorName = value; }
        public bool IsConnectedCrypto { get => isConnectedCrypto; set => isConnectedCrypto = value; }
        public string USEUFuturesConnectorName { get => useuFuturesConnectorName; set => useuFuturesConnectorName = value; }
        public bool IsConnectedUSEUFutures { get => isConnectedUSEUFutures; set => isConnectedUSEUFutures = value; }
        public string MOEXConnectorName { get => moexConnectorName; set => moexConnectorName = value; }
        public bool IsConnectedMOEX { get => isConnectedMOEX; set => isConnectedMOEX = value; }

        #endregion
    }
}
