/*
 * Lists what a cluster cell shows, with labels resolved through Display keys in the Strings
 * resource. Explicit values run mostly in tens from Volume = 0 to None = 100, and later members
 * take the next numbers after None. Some Display keys differ from their member names: VolumeTrades
 * shows VolumeAndTrades, VolumeDelta shows VolumeAndDelta, and BidXAsk shows BidxAsk.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Controls.Chart.enums
{
    /// <summary>
    ///     This enum contains available clusters' content modes.
    /// </summary>
    public enum ClustersContentModes
    {
        /// <summary>
        ///     Volume at price.
        /// </summary>
        [Display(Name = "Volume", ResourceType = typeof(Strings))]
        Volume,

        [Display(Name = "Trades", ResourceType = typeof(Strings))]
        Trades = 10,

        /// <summary>
        /// Browsable(false) keeps Time = 20 out of property grids without removing it from the
        /// enum.
        /// </summary>
        [Browsable(false)]
        [Display(Name = "Time", ResourceType = typeof(Strings))]
        Time = 20,

        [Display(Name = "VolumeAndTrades", ResourceType = typeof(Strings))]
        VolumeTrades = 30,

        [Display(Name = "VolumeAndDelta", ResourceType = typeof(Strings))]
        VolumeDelta = 40,

        [Display(Name = "Delta", ResourceType = typeof(Strings))]
        Delta = 50,
        /// <summary>
        /// DeltaCentered is 51, placed right after Delta instead of on the next multiple of ten,
        /// which leaves 52 to 59 unused.
        /// </summary>
        [Display(Name = "DeltaCentered", ResourceType = typeof(Strings))]
        DeltaCentered = 51,

        [Display(Name = "BidxAsk", ResourceType = typeof(Strings))]
        BidXAsk = 60,

        [Display(Name = "BidAskCentered", ResourceType = typeof(Strings))]
        BidAskCentered = 70,

        [Display(Name = "BidAsk", ResourceType = typeof(Strings))]
        BidAsk = 80,

        [Display(Name = "None", ResourceType = typeof(Strings))]
        None = 100,

        // names the chart panel's cluster views (033) set
        BoldGreenBackRedText,
        /// <summary>
        /// Counting on from None = 100, BoldGreenBackRedText is 101 and this member is 102, up to
        /// TwoColumns = 108.
        /// </summary>
        BoldText,
        CenteredText,
        Gradient,
        GreenRedText,
        Histogram,
        Text,
        TextWithBackground,
        TwoColumns
    }
}
