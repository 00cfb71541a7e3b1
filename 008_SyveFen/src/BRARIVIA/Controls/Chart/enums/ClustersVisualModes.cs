/*
 * Lists the cluster visual modes. Unlike the colour and content enums, no member has an explicit
 * value, so every member is numbered from 0 in declaration order: FullRow is 0,
 * PositiveNegativeDeltaProfile is 7 and VolumeProfileSized is 20. Inserting a member anywhere
 * renumbers all the members after it. Only the first eight members have Display labels.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Controls.Chart.enums
{
    /// <summary>
    ///     This enum contains available clusters' visual modes.
    /// </summary>
    public enum ClustersVisualModes
    {
        [Display(Name = "FullRow", ResourceType = typeof(Strings))]
        FullRow,

        [Display(Name = "BidAskHistogram", ResourceType = typeof(Strings))]
        BidAskHistogram,
        [Display(Name = "VolumeHistogram", ResourceType = typeof(Strings))]
        VolumeHistogram,
        [Display(Name = "TradesHistogram", ResourceType = typeof(Strings))]
        TradesHistogram,
        /// <summary>
        /// Browsable(false) hides TimeHistogram, which is 4, from property grids.
        /// </summary>
        [Browsable(false)]
        [Display(Name = "TimeHistogram", ResourceType = typeof(Strings))]
        TimeHistogram,
        [Display(Name = "DeltaHistogram", ResourceType = typeof(Strings))]
        DeltaHistogram,
        [Display(Name = "BidAskLadder", ResourceType = typeof(Strings))]
        BidAskLadder,
        [Display(Name = "PositiveNegativeDeltaProfile", ResourceType = typeof(Strings))]
        PositiveNegativeDeltaProfile,

        // names the chart renderer (033) reads and the chart panel's cluster views (033) set
        HistogramProfile,
        /// <summary>
        /// None is 9 here, not the last value as it is in the other cluster enums, so a check like
        /// "value &gt;= None" would pick up the later modes too.
        /// </summary>
        None,
        Quartiles,
        ShowFour,
        ShowOne,
        ShowOneCentered,
        ShowOneCut,
        ShowThree,
        ShowTwoDivided,
        ShowTwoDividedVertically,
        TPOSized,
        VolumeDisplayVertical,
        VolumeProfileSized
    }
}
