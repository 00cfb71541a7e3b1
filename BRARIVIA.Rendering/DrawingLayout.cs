using System.Drawing;

namespace BRARIVIA.Rendering
{
    /// <summary>
    /// An offscreen layer of a given size: drawn once through the context that
    /// RenderContext.CreateLayoutRenderContext gives for it, and then copied by DrawLayout until it
    /// is <see cref="Modified"/>.
    /// </summary>
    public class DrawingLayout
    {
        public Size Size { get; set; }

        /// <summary>
        /// True while what the layer holds is out of date and must be drawn again.
        /// </summary>
        public bool Modified { get; set; } = true;
    }
}
