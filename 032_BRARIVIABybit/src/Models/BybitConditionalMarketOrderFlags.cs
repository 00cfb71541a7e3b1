/*
 * A single close-on-trigger switch for a conditional market order, labelled for display from
 * Strings resources, with a ToString that prints its value.
 */
using System.ComponentModel.DataAnnotations;
using Utils.Common;
using BRARIVIA.Localization;

namespace BRARIVIA.Bybit.Models
{
    public class BybitConditionalMarketOrderFlags
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CloseOnTrigger), Description = nameof(Strings.CloseOnTriggerDescription))]
        public bool CloseOnTrigger { get; set; }
        public override string ToString() => $@"CloseOnTrigger: '{CloseOnTrigger}'";

    }
}
