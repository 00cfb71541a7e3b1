/*
 * Holds a fixed lookup table that maps each listed TierType to a RateLimitInfo with six limit
 * values: a total, a BtcEth and an other value, once for the Second fields and once for the Ms200
 * fields. The table is built once, when the class is first used, and nothing in this code selects
 * a tier or applies the limits.
 */
namespace BRARIVIA.Ftx.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// Static and stateless apart from the table, so every caller reads the same shared instance.
    /// </summary>
    public static class FtxTiers
    {
        /// <summary>
        /// The readonly modifier only stops the field from being reassigned; entries can still be
        /// added or changed, and any change is seen by every caller. Looking up a tier that is not
        /// in the table with the indexer throws KeyNotFoundException, while TryGetValue returns
        /// false instead. In every MM and VIP row, each Ms200 value is one fifth of the matching
        /// Second value; for MM4, 320/5 = 64, 90/5 = 18 and 40/5 = 8. The T1To5 and T6 rows do not
        /// follow this ratio; for T6, the Ms200TotalLimit of 14 is not 60/5. Some rows are
        /// identical, such as MM1 and VIP1, and MM7 and VIP7.
        /// </summary>
        public static readonly Dictionary<TierType, RateLimitInfo> FtxTiersLimits = new()
        {
            { TierType.T1To5, new RateLimitInfo { SecondTotalLimit = 12, SecondBtcEthLimit = 7, SecondOtherLimit = 7, Ms200TotalLimit = 7, Ms200BtcEthLimit = 7, Ms200OtherLimit = 7 } },
            { TierType.T6, new RateLimitInfo { SecondTotalLimit = 60, SecondBtcEthLimit = 14, SecondOtherLimit = 7, Ms200TotalLimit = 14, Ms200BtcEthLimit = 7, Ms200OtherLimit = 7 } },
            { TierType.MM1, new RateLimitInfo { SecondTotalLimit = 80, SecondBtcEthLimit = 40, SecondOtherLimit = 40, Ms200TotalLimit = 16, Ms200BtcEthLimit = 8, Ms200OtherLimit = 8 } },
            { TierType.MM2, new RateLimitInfo { SecondTotalLimit = 140, SecondBtcEthLimit = 50, SecondOtherLimit = 40, Ms200TotalLimit = 28, Ms200BtcEthLimit = 10, Ms200OtherLimit = 8 } },
            { TierType.MM3, new RateLimitInfo { SecondTotalLimit = 240, SecondBtcEthLimit = 50, SecondOtherLimit = 40, Ms200TotalLimit = 48, Ms200BtcEthLimit = 10, Ms200OtherLimit = 8 } },
            { TierType.MM4, new RateLimitInfo { SecondTotalLimit = 320, SecondBtcEthLimit = 90, SecondOtherLimit = 40, Ms200TotalLimit = 64, Ms200BtcEthLimit = 18, Ms200OtherLimit = 8 } },
            { TierType.MM5, new RateLimitInfo { SecondTotalLimit = 390, SecondBtcEthLimit = 110, SecondOtherLimit = 40, Ms200TotalLimit = 78, Ms200BtcEthLimit = 22, Ms200OtherLimit = 8 } },
            { TierType.MM6, new RateLimitInfo { SecondTotalLimit = 440, SecondBtcEthLimit = 120, SecondOtherLimit = 40, Ms200TotalLimit = 88, Ms200BtcEthLimit = 24, Ms200OtherLimit = 8 } },
            { TierType.MM7, new RateLimitInfo { SecondTotalLimit = 530, SecondBtcEthLimit = 160, SecondOtherLimit = 80, Ms200TotalLimit = 106, Ms200BtcEthLimit = 32, Ms200OtherLimit = 16 } },

            { TierType.VIP1, new RateLimitInfo { SecondTotalLimit = 80, SecondBtcEthLimit = 40, SecondOtherLimit = 40, Ms200TotalLimit = 16, Ms200BtcEthLimit = 8, Ms200OtherLimit = 8 } },
            { TierType.VIP2, new RateLimitInfo { SecondTotalLimit = 90, SecondBtcEthLimit = 40, SecondOtherLimit = 40, Ms200TotalLimit = 18, Ms200BtcEthLimit = 8, Ms200OtherLimit = 8 } },
            { TierType.VIP3, new RateLimitInfo { SecondTotalLimit = 100, SecondBtcEthLimit = 50, SecondOtherLimit = 40, Ms200TotalLimit = 20, Ms200BtcEthLimit = 10, Ms200OtherLimit = 8 } },
            { TierType.VIP4, new RateLimitInfo { SecondTotalLimit = 130, SecondBtcEthLimit = 50, SecondOtherLimit = 40, Ms200TotalLimit = 26, Ms200BtcEthLimit = 10, Ms200OtherLimit = 8 } },
            { TierType.VIP5, new RateLimitInfo { SecondTotalLimit = 240, SecondBtcEthLimit = 70, SecondOtherLimit = 40, Ms200TotalLimit = 48, Ms200BtcEthLimit = 14, Ms200OtherLimit = 8 } },
            { TierType.VIP6, new RateLimitInfo { SecondTotalLimit = 320, SecondBtcEthLimit = 90, SecondOtherLimit = 40, Ms200TotalLimit = 64, Ms200BtcEthLimit = 18, Ms200OtherLimit = 8 } },
            { TierType.VIP7, new RateLimitInfo { SecondTotalLimit = 530, SecondBtcEthLimit = 160, SecondOtherLimit = 80, Ms200TotalLimit = 106, Ms200BtcEthLimit = 32, Ms200OtherLimit = 16 } }
        };
    }
}
