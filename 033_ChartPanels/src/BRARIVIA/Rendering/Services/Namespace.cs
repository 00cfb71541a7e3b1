// Holds the namespace BRARIVIA.Rendering.Services, which files import and whose members the build
// finds under other namespaces.
namespace BRARIVIA.Rendering.Services
{
	internal static class Namespace
	{
	}
}
