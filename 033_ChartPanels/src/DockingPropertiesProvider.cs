/*
 * Gives the docking layer the application icon, as a geometry and as an image from application
 * resources, and the localized caption format for floating groups.
 */
using System.Windows;
using System.Windows.Media;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Localization;

internal sealed class DockingPropertiesProvider : IDockingPropertiesProvider
{
	public Geometry GetApplicationIconGeometry()
	{
		return Application.Current.FindResource("DiscountGeometry") as Geometry;
	}

	public ImageSource GetApplicationIconImageSource()
	{
		return Application.Current.FindResource("IconApplication") as ImageSource;
	}

	public string GetFloatGroupCaptionFormat()
	{
		return Strings.WindowTitle;
	}
}
