/*
 * Defines the option flags offered for limit orders. Each flag gets its label and description from
 * localized Display resources.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Phemex.Common
{
    public class PhemexLimitOrderFlags
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PostOnly),
            Description = nameof(Strings.PostOnlyDescription))]
        public bool PostOnly { get; set; }

        /// <summary>
        /// Only the plain limit flags offer ReduceOnly; the stop-limit flags do not.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ReduceOnly),
            Description = nameof(Strings.ReduceOnlyDescription))]
        public bool ReduceOnly { get; set; }
    }
}
