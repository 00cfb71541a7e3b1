/*
 * Fixes the agreement key's feature to OcoOrders and supplies the matching localized description
 * text for it.
 */
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using BRARIVIA.Localization;

namespace BRARIVIA.Platform.Settings.Agreements;

public class OcoOrdersAgreement : ConnectorFeatureAgreement
{
    public OcoOrdersAgreement()
        : base(ConnectorFeatures.OcoOrders)
    {
    }

    public override string Description => Strings.OcoOrdersAgreement;
}
