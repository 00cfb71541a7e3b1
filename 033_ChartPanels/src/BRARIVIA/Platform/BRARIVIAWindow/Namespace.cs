// Holds the namespace BRARIVIA.Platform.BRARIVIAWindow, which the chart renderer imports and whose
// members the build finds under other namespaces.
namespace BRARIVIA.Platform.BRARIVIAWindow
{
	internal static class Namespace
	{
	}
}
