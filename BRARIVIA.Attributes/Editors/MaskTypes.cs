namespace BRARIVIA.Attributes.Editors;

/// <summary>
/// The kind of a <see cref="MaskAttribute"/>'s mask.
/// </summary>
public enum MaskTypes
{
    TimeSpan,
}
