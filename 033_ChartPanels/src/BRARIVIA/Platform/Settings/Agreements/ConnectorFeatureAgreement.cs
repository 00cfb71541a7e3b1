/*
 * Base for settings keys that pair a connector type with one connector feature. Subclasses fix the
 * feature through the constructor, and ConnectorType is set afterwards. Name joins the connector
 * type, a caption and the feature. Equality compares the type and the feature, while the hash
 * comes from the composed Name.
 */
using Newtonsoft.Json;
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common;
using StringExtensions = BRARIVIA.Attributes.StringExtensions;

namespace BRARIVIA.Platform.Settings.Agreements;

public abstract class ConnectorFeatureAgreement : ValueKey
{
    private readonly ConnectorFeatures _feature;
    private string _connectorType;

    protected ConnectorFeatureAgreement(ConnectorFeatures feature)
    {
        _feature = feature;
    }

    public override string Name => $"{ConnectorType} {StringExtensions.IsCaptionForFeature} {Feature}";
    
    [JsonIgnore]
    public ConnectorFeatures Feature => _feature;

    public string ConnectorType
    {
        get => _connectorType;
        set => _connectorType = value;
    }

    protected override int OnGetHashCode() => Name.GetHashCode();

    protected override bool OnEquals(ValueKey value)
    {
        if (value is not ConnectorFeatureAgreement agreement)
            return false;

        return agreement.ConnectorType.CompareInvariant(ConnectorType) && agreement.Feature == Feature;
    }

    public override string ToString() => Name;
}
