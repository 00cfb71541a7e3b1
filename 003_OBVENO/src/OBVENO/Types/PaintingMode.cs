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

        // The names the chart's input, view model and renderer (033) give the modes, and the
        // line-only and locked crosshairs they add.
        Cross = DrawCrossHair,
        Hidden = CrossHairNone,
        CrossDataTrade = GlobalCrosshair,
        VertLine = GlobalCrosshair + 1,
        HorLine,
        Locked
    }
}
