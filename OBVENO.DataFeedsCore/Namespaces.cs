// A file of 017 (XmlHelper) imports this namespace and uses nothing from it; a marker keeps the namespace in the
// assembly so that its using resolves.

namespace OBVENO.DataFeedsCore.DataProtocol
{
	internal static class Namespace
	{
	}
}

// 032's connector imports this namespace and the members of OrderDepth statically, and uses none of them.
namespace OBVENO.DataFeedsCore.Futures
{
	public static class OrderDepth
	{
	}
}
