// Holds the namespace BRARIVIA.Platform.Controls.GridColumns, which the portfolio groups view model
// imports and whose members the build finds under other namespaces.
namespace BRARIVIA.Platform.Controls.GridColumns
{
	internal static class Namespace
	{
	}
}
