namespace BRARIVIA.Rendering.Context
{
    /// <summary>
    /// How lines and shapes are smoothed; the values are those of GDI+ SmoothingMode.
    /// </summary>
    public enum RenderSmoothingModes
    {
        Invalid = -1,
        Default = 0,
        HighSpeed = 1,
        HighQuality = 2,
        AntiAlias = 4,
    }

    /// <summary>
    /// How images are scaled; the values are those of GDI+ InterpolationMode.
    /// </summary>
    public enum RenderInterpolationModes
    {
        Default = 0,
        HighQualityCubic = 7,
    }

    /// <summary>
    /// The back-ends a render surface can be made for.
    /// </summary>
    public enum RenderContextType
    {
        Default,
        GDI,
        GDIPlus,
        Direct2D,
        Direct2D1,
        DXv11,
        DXv12OpenGLv11,
        OpenGLSkia,
        SkiaSharp,
        SkiaSharpDrawingLayout,
    }
}
