/*
 * Draws one solid rectangle in the colour given at construction, and skips the draw when the
 * rectangle is empty or lies wholly left of or above the origin.
 */
using BRARIVIA.Rendering.Context;
using System.Drawing;

public sealed class FilledRectangleRenderer : RenderingBase
{
	private System.Drawing.Rectangle _rect;
	private System.Drawing.Color _fillColor;
	private System.Drawing.Color _color;

	public FilledRectangleRenderer(System.Drawing.Rectangle rect, Color color)
	{
		_rect = rect;
		_color = color;
	}

	public override void Render(RenderContext context, bool cForStencil)
	{
		if ((_rect.Width < 1) || (_rect.Height < 1))
			return;

		// For example, X = -10 and Width = 5 give a right edge of -5, so nothing is drawn.
		if ((_rect.X + _rect.Width) < 0)
			return;

		if ((_rect.Y + _rect.Height) < 0)
			return;

		_fillColor = _color;

		context.FillRectangle(_fillColor, _rect);
	}
}
