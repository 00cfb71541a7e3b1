// Holds the namespace BRARIVIA.Platform.CustomProperties, which the SmartDOM settings import and
// whose members the build finds under other namespaces.
namespace BRARIVIA.Platform.CustomProperties
{
	internal static class Namespace
	{
	}
}
