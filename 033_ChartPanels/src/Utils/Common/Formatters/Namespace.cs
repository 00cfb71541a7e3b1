// Holds the namespace Utils.Common.Formatters, which files import and whose members the build
// finds under other namespaces.
namespace Utils.Common.Formatters
{
	internal static class Namespace
	{
	}
}
