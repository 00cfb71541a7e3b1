/*
 * Adds position-based rules to risk settings: margin type can change only when a parent position
 * exists and is flat, and leverage can be reduced unless the position is isolated and open. Each
 * message is null when allowed, else localized text.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;

// ReSharper disable once CheckNamespace
namespace BRARIVIA.Binance.Common
{
    internal record BinanceRiskInfo : RiskInfo
    {
        /// <inheritdoc />
        public override bool CanChangeMarginType
        {
            get
            {
                bool? isInPosition = ParentPosition?.IsInPosition;

                // A missing parent yields null, which blocks the change.
                return isInPosition != null && !isInPosition.Value;
            }
        }

        /// <inheritdoc />
        public override string CantChangeMarginTypeMessage
            => CanChangeMarginType ? null : Strings.ImpossibleChangeMarginTypeMessage;

        /// <inheritdoc />
        public override bool CanReduceLeverage
        {
            get
            {
                // With no parent or an unknown margin mode, reduction is allowed.
                if (ParentPosition is null ||
                    IsIsolated is not {})
                {
                    return true;
                }

                return !IsIsolated.Value || !ParentPosition.IsInPosition;
            }
        }

        /// <inheritdoc />
        public override string CantReduceLeverageMessage
            => CanReduceLeverage ? null : Strings.ImpossibleToReduceLeverage;
    }
}
