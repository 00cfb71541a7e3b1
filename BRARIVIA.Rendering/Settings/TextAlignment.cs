namespace BRARIVIA.Rendering.Settings
{
    /// <summary>
    /// Where text sits across its column.
    /// </summary>
    public enum TextAlignment
    {
        Left,
        Center,
        Right,
    }
}
