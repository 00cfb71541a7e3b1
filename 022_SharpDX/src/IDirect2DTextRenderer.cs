using BRARIVIA.Rendering.Context.GDIPlus;
using BRARIVIA.Rendering.Tools;
using System.Drawing;

/// <summary>
/// The interface for a text renderer that draws on a Direct2D render target.
/// </summary>
internal interface IDirect2DTextRenderer : ITextRenderer
{
    /// <summary>
    /// Draws the string with the specified font, brush and format within the rectangle.
    /// </summary>
    bool DrawString(string text, RenderFont font, SharpDX.Direct2D1.Brush brush, Rectangle rectangle, RenderStringFormat format);

    /// <summary>
    /// Gets the render target used for drawing.
    /// </summary>
    SharpDX.Direct2D1.RenderTarget GetRenderTarget();

    /// <summary>
    /// Gets the horizontal DPI.
    /// </summary>
    double GetDpiX();

    /// <summary>
    /// Gets the vertical DPI.
    /// </summary>
    double GetDpiY();
}
