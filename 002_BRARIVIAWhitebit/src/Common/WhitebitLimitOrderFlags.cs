/*
 * Holds the post-only choice for a limit order; ToString prints it, e.g. "PostOnly: True".
 */
using System.ComponentModel.DataAnnotations;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;

namespace BRARIVIA.Whitebit.Common
{
    public class WhitebitLimitOrderFlags
    {
        private bool _postOnly;

        /// <summary>
        /// The name and description come from the Strings resources, which gives the UI localized
        /// labels.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PostOnly),
            Description = nameof(Strings.PostOnlyDescription))]
        public bool PostOnly
        {
            get => _postOnly;
            set => _postOnly = value;
        }

        public override string ToString() => $"PostOnly: {PostOnly}";
    }
}
