using System;

namespace BRARIVIA.Rendering.Context
{
    /// <summary>
    /// The passes a chart draws its indicators in: the latest bar every frame, the history into a
    /// cached layer, the final layer over everything, and custom drawing.
    /// </summary>
    [Flags]
    public enum DrawingLayouts
    {
        LatestBar = 1,
        Historical = 2,
        Final = 4,
        Custom = 8,
    }
}
