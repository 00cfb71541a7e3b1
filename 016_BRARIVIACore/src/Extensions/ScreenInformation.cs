using System.Drawing;

namespace BRARIVIA.Core.Extensions
{
	/// <summary>
	/// One screen of the display.
	/// </summary>
	public sealed class ScreenInformation( bool primary, string deviceName, Rectangle workingArea, Rectangle bounds )
	{
		public bool Primary { get; } = primary;
		public string DeviceName { get; } = deviceName;
		public Rectangle WorkingArea { get; } = workingArea;
		public Rectangle Bounds { get; } = bounds;
	}
}
