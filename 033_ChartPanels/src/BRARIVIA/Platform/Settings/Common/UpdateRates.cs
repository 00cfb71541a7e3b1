/*
 * Three update-rate choices whose display names come from the Strings resources; they are numbered
 * 0 to 2, with Low first.
 */
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Platform.Settings.Common
{
    public enum UpdateRates
    {
        [Display(ResourceType = typeof(Strings), Name = "UpdateRateLow")]
        Low,
        [Display(ResourceType = typeof(Strings), Name = "UpdateRateMedium")]
        Medium,
        [Display(ResourceType = typeof(Strings), Name = "UpdateRateHigh")]
        High
    }
}
