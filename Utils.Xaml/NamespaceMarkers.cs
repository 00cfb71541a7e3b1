// Files import these namespaces; a marker keeps each namespace in the assembly while it holds no
// other type, so that the usings resolve.

namespace Utils.Xaml.Behaviors.Key
{
	internal static class Namespace
	{
	}
}

namespace Utils.Xaml.Collections
{
	internal static class Namespace
	{
	}
}
