/*
 * Two option switches for a conditional limit order. Each is labelled through a Display attribute
 * whose name and description are looked up on the Strings resource type.
 */
using System.ComponentModel.DataAnnotations;
using Utils.Common;
using BRARIVIA.Localization;

namespace BRARIVIA.Bybit.Models
{
    public class BybitConditionalLimitOrderFlags
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PostOnly), Description = nameof(Strings.PostOnlyDescription))]
        public bool PostOnly { get; set; }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CloseOnTrigger), Description = nameof(Strings.CloseOnTriggerDescription))]
        public bool CloseOnTrigger { get; set; }

        /// <summary>
        /// With both flags false this gives "PostOnly: 'False', CloseOnTrigger: 'False'".
        /// </summary>
        public override string ToString() => $@"PostOnly: '{PostOnly}', CloseOnTrigger: '{CloseOnTrigger}'";
    }
}
