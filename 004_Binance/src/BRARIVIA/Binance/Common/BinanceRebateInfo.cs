using OBVENO.DataFeedsCore.Rebate;

namespace BRARIVIA.Binance.Common
{
    /// <summary>
    /// Rebate info
    /// </summary>
    public class BinanceRebateInfo : IRebateInfo
    {
        /// <inheritdoc cref="IRebateInfo.IsAffiliatedWithObveno"/>
        public bool IsAffiliatedWithObveno { get; internal set; }

        /// <inheritdoc cref="IRebateInfo.IsAffiliated"/>
        public bool IsAffiliated { get; internal set; }

        /// <inheritdoc cref="IRebateInfo.IfNewUser"/>
        public bool IfNewUser { get; internal set; }

        /// <inheritdoc cref="IRebateInfo.RebateWorking"/>
        public bool RebateWorking { get; internal set; }

        /// <inheritdoc cref="IRebateInfo.BrokerId"/>
        public string BrokerId { get; internal set; }

        /// <inheritdoc cref="IRebateInfo.ReferrerId"/>
        public long? ReferrerId { get; internal set; }
    }
}
