using BRARIVIA.Rendering.Context;

namespace BRARIVIA.Rendering.Control
{
    /// <summary>
    /// A Windows Forms control that draws through a render surface of one back-end.
    /// </summary>
    public class RenderControl : System.Windows.Forms.Control
    {
        /// <summary>
        /// The back-end that new controls draw through.
        /// </summary>
        public static RenderContextType DefaultRenderContextType { get; set; } = RenderContextType.Default;

        /// <summary>
        /// Text smaller than this, in pixels, is drawn without antialiasing.
        /// </summary>
        public static float DefaultFontAntiAliasingMinSize { get; set; }
    }
}
