namespace BRARIVIA.Rendering.Settings
{
    /// <summary>
    /// The line styles a pen setting offers.
    /// </summary>
    public enum PenStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot,
    }
}
