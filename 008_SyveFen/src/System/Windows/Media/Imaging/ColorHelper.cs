/*
 * Holds three shared RenderStringFormat instances for drawing text. All three center text
 * vertically, and they differ only in horizontal alignment.
 */
using System.Drawing;
using BRARIVIA.Rendering.Tools;

namespace System.Windows.Media.Imaging;

/// <summary>
/// Near and Far give left and right alignment in left-to-right text.
/// </summary>
public static class ColorHelper
{
	/// <summary>
	/// StringCenterFormat
	/// </summary>
	public static readonly RenderStringFormat StringCenterFormat = new()
	{
		Alignment = StringAlignment.Center,
		LineAlignment = StringAlignment.Center
	};

	/// <summary>
	/// StringLeftFormat
	/// </summary>
	public static readonly RenderStringFormat StringLeftFormat = new()
	{
		Alignment = StringAlignment.Near,
		LineAlignment = StringAlignment.Center
	};

	/// <summary>
	/// StringRightFormat
	/// </summary>
	public static readonly RenderStringFormat StringRightFormat = new()
	{
		Alignment = StringAlignment.Far,
		LineAlignment = StringAlignment.Center
	};
}
