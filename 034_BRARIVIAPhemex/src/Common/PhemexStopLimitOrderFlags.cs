/*
 * Defines the flags for conditional limit orders, post-only and close-on-trigger. Both are labeled
 * through localized Display resources.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Phemex.Common
{
    public class PhemexStopLimitOrderFlags
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PostOnly),
            Description = nameof(Strings.PostOnlyDescription))]
        public bool PostOnly { get; set; }

        /// <summary>
        /// This uses the same resource keys as PhemexStopOrderFlags, so both order types show an
        /// identical label.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CloseOnTrigger),
            Description = nameof(Strings.CloseOnTriggerDescription))]
        public bool CloseOnTrigger { get; set; }
    }
}
