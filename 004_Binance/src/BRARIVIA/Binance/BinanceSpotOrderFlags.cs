using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Binance
{
    /// <summary>
    /// Flags for <see cref="BinanceSpotSecurityTradingOptions"/>
    /// </summary>
    public class BinanceSpotOrderFlags 
    {
        /// <summary>
        /// Post Only
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PostOnly), Description = nameof(Strings.PostOnlyDescription))]
        public bool PostOnly { get; set; }

        /// <inheritdoc />
        public override string ToString() => $"{nameof(PostOnly)}: {PostOnly}";
    }
}
