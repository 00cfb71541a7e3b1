using System.Drawing;
using BRARIVIA.Rendering.Tools;

/// <summary>
/// Measures text in a render font where no render context is at hand (the chart's axis sizes),
/// the way GDI draws it.
/// </summary>
internal static class MeasureStringInstance
{
	public static Size MeasureString(string text, RenderFont font)
	{
		using var gdiFont = new Font(font.FontFamily, font.Size, font.Style, font.Unit, font.GdiCharSet);
		return System.Windows.Forms.TextRenderer.MeasureText(text, gdiFont);
	}
}
