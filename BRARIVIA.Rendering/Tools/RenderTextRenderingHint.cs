namespace BRARIVIA.Rendering.Tools
{
    /// <summary>
    /// How text is smoothed; the first values are those of GDI+ TextRenderingHint.
    /// </summary>
    public enum RenderTextRenderingHint
    {
        Default = 0,
        Aliased = 1,
        AntiAliasGridFit = 3,
        AntiAlias = 4,
        ClearTypeGridFit = 5,
        /// <summary>The back-end's own choice.</summary>
        Auto = 6,
        ClearType = 7,
    }
}
