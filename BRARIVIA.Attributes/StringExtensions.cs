namespace BRARIVIA.Attributes;

/// <summary>
/// Words that names are built from.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Joins a connector type and a feature in an agreement's name: "{connector} for {feature}".
    /// </summary>
    public const string IsCaptionForFeature = "for";
}
