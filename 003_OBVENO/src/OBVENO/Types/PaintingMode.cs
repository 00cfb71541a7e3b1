namespace OBVENO.Types
{
    /// <summary>
    /// Crosshair drawing mode for charts.
    /// </summary>
    public enum PaintingMode
    {
        DrawCrossHair,
        CrossHairNone,
        GlobalCrosshair,
        Locked
    }
}
