// Holds the namespace BRARIVIA.Utils.Extensions, which files import and whose members the build
// finds under other namespaces.
namespace BRARIVIA.Utils.Extensions
{
	internal static class Namespace
	{
	}
}
