// Holds the namespace BRARIVIA.Controls.Extensions, which files import and whose members the build
// finds under other namespaces.
namespace BRARIVIA.Controls.Extensions
{
	internal static class Namespace
	{
	}
}
