/*
 * Lists the cluster colour schemes. The first ten members are spaced in steps of ten, from Delta =
 * 0 to None = 90. Each one is labelled by a Display attribute whose Name is a key looked up in the
 * Strings resource. The members after None have no explicit values, so they keep counting from 91
 * in declaration order. Inserting or reordering members in that tail changes the number of every
 * member after it.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SyveFen.Indicators.other;
using BRARIVIA.Localization;

namespace BRARIVIA.Controls.Chart.enums
{
    /// <summary>
    ///     This enum contains available clusters' colors schemes.
    /// </summary>
    public enum ClustersColorSchemes
    {
        [Display(Name = "Delta", ResourceType = typeof(Strings))]
        Delta,

        [Display(Name = "Solid", ResourceType = typeof(Strings))]
        Solid = 10,

        [Display(Name = "VolumeProportion", ResourceType = typeof(Strings))]
        VolumeProportion = 20,

        [Display(Name = "TradesProportion", ResourceType = typeof(Strings))]
        TradesProportion = 30,

        /// <summary>
        /// Browsable(false) hides this scheme from property grids, but 40 is still a valid value of
        /// the enum.
        /// </summary>
        [Browsable(false)]
        [Display(Name = "TimeProportion", ResourceType = typeof(Strings))]
        TimeProportion = 40,

        /// <summary>
        /// The Display key VolumeProportionedBidAsk differs from the member name, so the label
        /// users see and the name in code don't match.
        /// </summary>
        [Display(Name = "VolumeProportionedBidAsk", ResourceType = typeof(Strings))]
        VolumeBasedBidAsk = 50,

        [Display(Name = "HeatmapVolume", ResourceType = typeof(Strings))]
        HeatMapVolume = 60,

        [Display(Name = "HeatmapTrades", ResourceType = typeof(Strings))]
        HeatMapTrades = 70,

        [Display(Name = "HeatmapDelta", ResourceType = typeof(Strings))]
        HeatMapDelta = 80,

        [Display(Name = "None", ResourceType = typeof(Strings))]
        None = 90,

        // names the chart panel's cluster views (033) set
        byClusterArrayCount,
        /// <summary>
        /// Implicit numbering goes on from byClusterArrayCount = 91, so this member is 92 and
        /// byVolumesRedColor ends at 97.
        /// </summary>
        byClusterValueGreenBlueRed,
        byDeltaGreenBlueRed,
        byDeltaProfile,
        byDeltaVsVolume,
        byTicks,
        byVolumesRedColor
    }
}
