/*
 * Fixes the agreement key's feature to StopOrders and supplies the matching localized description
 * text for it.
 */
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using BRARIVIA.Localization;

namespace BRARIVIA.Platform.Settings.Agreements;

public class StopOrdersAgreement : ConnectorFeatureAgreement
{
    public StopOrdersAgreement()
        : base(ConnectorFeatures.StopOrders)
    {
    }

    public override string Description => Strings.StopOrdersAgreement;
}
