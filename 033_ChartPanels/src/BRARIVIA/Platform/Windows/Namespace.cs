// Holds the namespace BRARIVIA.Platform.Windows, which the favorite templates view model imports and
// whose members the build finds under other namespaces.
namespace BRARIVIA.Platform.Windows
{
	internal static class Namespace
	{
	}
}
