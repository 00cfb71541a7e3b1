namespace SyveFen
{
    /// <summary>
    /// How the time panel is shown.
    /// </summary>
    public enum TimeVisualType
    {
        None,
        Auto,
        Default,
        Bright,
        Transparent,
        GrayFilter,
        WhiteFilter,
    }
}
