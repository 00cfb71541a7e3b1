// BybitConnector.Connect.cs imports this namespace and uses nothing from it; a marker keeps the namespace in the assembly.

namespace BRARIVIA.Bybit.Panels
{
	internal static class Namespace
	{
	}
}
