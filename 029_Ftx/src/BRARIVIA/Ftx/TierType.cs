using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Ftx;

/// <summary>
/// Values are implicit and run 0 to 15, as the summaries list; inserting or reordering members
/// shifts every later number and changes what stored integers mean. Display names give readable
/// labels, and T1To5 folds five tiers into a single value.
/// </summary>
public enum TierType
{
    /// <summary>
    /// 0 Tier 1-5
    /// </summary>
    [Display(Name = "Tier 1-5")]
    T1To5,

    /// <summary>
    /// 1 Tier 6
    /// </summary>
    [Display(Name = "Tier 6")]
    T6,

    /// <summary>
    /// 2 MM1
    /// </summary>
    [Display(Name = "MM1")]
    MM1,

    /// <summary>
    /// 3 MM2
    /// </summary>
    [Display(Name = "MM2")]
    MM2,

    /// <summary>
    /// 4 MM3
    /// </summary>
    [Display(Name = "MM3")]
    MM3,

    /// <summary>
    /// 5 MM4
    /// </summary>
    [Display(Name = "MM4")]
    MM4,

    /// <summary>
    /// 6 MM5
    /// </summary>
    [Display(Name = "MM5")]
    MM5,

    /// <summary>
    /// 7 MM6
    /// </summary>
    [Display(Name = "MM6")]
    MM6,

    /// <summary>
    /// 8    MM7
    /// </summary>
    [Display(Name = "MM7")]
    MM7,

    /// <summary>
    /// 9    VIP1
    /// </summary>
    [Display(Name = "VIP1")]
    VIP1,

    /// <summary>
    /// 10   VIP2
    /// </summary>
    [Display(Name = "VIP2")]
    VIP2,

    /// <summary>
    /// 11   VIP3
    /// </summary>
    [Display(Name = "VIP3")]
    VIP3,

    /// <summary>
    /// 12   VIP4
    /// </summary>
    [Display(Name = "VIP4")]
    VIP4,

    /// <summary>
    /// 13   VIP5
    /// </summary>
    [Display(Name = "VIP5")]
    VIP5,

    /// <summary>
    /// 14   VIP6
    /// </summary>
    [Display(Name = "VIP6")]
    VIP6,

    /// <summary>
    /// 15   VIP7
    /// </summary>
    [Display(Name = "VIP7")]
    VIP7
}
