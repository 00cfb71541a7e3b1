// Holds the namespace BRARIVIA.Platform.Settings.Items, which the chart renderer imports and whose
// members the build finds under other namespaces.
namespace BRARIVIA.Platform.Settings.Items
{
	internal static class Namespace
	{
	}
}
