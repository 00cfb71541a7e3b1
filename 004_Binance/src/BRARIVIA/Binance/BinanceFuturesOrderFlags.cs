/*
 * Carries the PostOnly and ReduceOnly choices for futures limit and conditional orders. ToString
 * lists both, for example "PostOnly = False, ReduceOnly = True".
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Binance
{
    public class BinanceFuturesOrderFlags
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(PostOnly), Description = "PostOnlyDescription")]
        public bool PostOnly { get; set; }

        [Display(ResourceType = typeof(Strings), Name = nameof(ReduceOnly), Description = "ReduceOnlyDescription")]
        public bool ReduceOnly { get; set; }

        #region Public methods

        public override string ToString()
        {
            return $"PostOnly = {PostOnly}, ReduceOnly = {ReduceOnly}";
        }

        #endregion
    }
}
