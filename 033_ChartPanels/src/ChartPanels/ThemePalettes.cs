namespace ChartPanels
{
	/// <summary>
	/// The program's three palettes that ThemeNames registers on the VS2017 themes; a registered
	/// theme is named by its palette's name followed by its base theme's (ThemeNames' palette names).
	/// </summary>
	internal sealed class DarkThemePalette : DevExpress.Xpf.Core.ThemePalette
	{
		public DarkThemePalette()
			: base("DarkPalette")
		{
		}
	}

	internal sealed class LightThemePalette : DevExpress.Xpf.Core.ThemePalette
	{
		public LightThemePalette()
			: base("LightPalette")
		{
		}
	}

	internal sealed class RenvaTiaThemePalette : DevExpress.Xpf.Core.ThemePalette
	{
		public RenvaTiaThemePalette()
			: base("RenvaTiaPalette")
		{
		}
	}
}
