/*
 * Holds the single post-only order flag, labelled through localized resources, and prints it as
 * "PostOnly=True" or "PostOnly=False".
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Bitget.Common
{
    public class BitgetOrderFlags
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PostOnly), Description = nameof(Strings.BitgetPostOnlyDescription))]
        public bool PostOnly { get; set; }

        public override string ToString()
        {
            return $"PostOnly={PostOnly}";
        }
    }
}
