using System.Drawing;

namespace BRARIVIA.Core.Extensions
{
	/// <summary>
	/// The desktop's resolution and clip bounds, and a snapshot of the screens.
	/// </summary>
	public sealed class DisplayInformation( float dpiX, float dpiY, RectangleF visibleClipBounds, ScreenInformation[] screens )
	{
		public float DpiX { get; } = dpiX;
		public float DpiY { get; } = dpiY;
		public RectangleF VisibleClipBounds { get; } = visibleClipBounds;
		public ScreenInformation[] Screens { get; } = screens;
	}
}
