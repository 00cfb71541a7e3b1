// Files import these namespaces and use nothing from them; a marker keeps each namespace in the
// assembly so that the usings resolve.

namespace OBVENO.Indicators.Filters
{
	internal static class Namespace
	{
	}
}
