// Holds the namespace BRARIVIA.Rendering.Other, which files import and whose members the build
// finds under other namespaces.
namespace BRARIVIA.Rendering.Other
{
	internal static class Namespace
	{
	}
}
