/*
 * Defines the single close-on-trigger flag used for conditional market orders, labeled through
 * localized Display resource keys.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Phemex.Common
{
    public class PhemexStopOrderFlags
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CloseOnTrigger),
            Description = nameof(Strings.CloseOnTriggerDescription))]
        public bool CloseOnTrigger { get; set; }
    }
}
