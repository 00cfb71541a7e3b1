// Holds the namespace BRARIVIA.Extensions, which files import and whose members the build
// finds under other namespaces.
namespace BRARIVIA.Extensions
{
	internal static class Namespace
	{
	}
}
