// Holds the namespace BRARIVIA.Docking.Models.ViewModels, which files import and whose members the build
// finds under other namespaces.
namespace BRARIVIA.Docking.Models.ViewModels
{
	internal static class Namespace
	{
	}
}
