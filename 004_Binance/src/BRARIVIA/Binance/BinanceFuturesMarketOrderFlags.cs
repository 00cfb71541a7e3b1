/*
 * Carries the ReduceOnly choice for futures market orders, created by the futures trading options;
 * ToString renders it as, for example, "ReduceOnly = True".
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Binance
{
    public class BinanceFuturesMarketOrderFlags
    {
        #region Properties

        [Display(ResourceType = typeof(Strings), Name = nameof(ReduceOnly), Description = "ReduceOnlyDescription")]
        public bool ReduceOnly { get; set; }

        #endregion

        #region Public methods

        public override string ToString()
        {
            return $"ReduceOnly = {ReduceOnly}";
        }

        #endregion
    }
}
