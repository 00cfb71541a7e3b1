/*
 * Supplies the application icon as geometry or as an image, plus the caption format for float
 * groups.
 */
using System.Windows.Media;

namespace BRARIVIA.Docking.Providers
{
	public interface IDockingPropertiesProvider
	{
		Geometry GetApplicationIconGeometry();
		ImageSource GetApplicationIconImageSource();
		string GetFloatGroupCaptionFormat();
	}
}
