/*
 * Holds the two boolean options of a limit order, post-only and reduce-only, each labelled with a
 * localized name and description from the Strings resources for display.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Bybit.Models;

public class BybitLimitOrderFlags
{
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PostOnly), Description = nameof(Strings.PostOnlyDescription))]
    public bool PostOnly { get; set; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ReduceOnly), Description = nameof(Strings.ReduceOnlyDescription))]
    public bool ReduceOnly { get; set; }

    /// <summary>
    /// Gives a compact summary, for example "PO - True; RO - False" when only PostOnly is set.
    /// </summary>
    public override string ToString() => $"PO - {PostOnly}; RO - {ReduceOnly}";
}
