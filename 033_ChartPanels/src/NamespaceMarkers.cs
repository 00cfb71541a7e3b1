// Files import these namespaces and use nothing from them; a marker keeps each namespace in the
// assembly so that the usings resolve.

namespace CustomControls
{
	internal static class Namespace
	{
	}
}

namespace _21.CustomControls
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Platform.Models.AccountsInformation
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Platform.Plugins
{
	internal static class Namespace
	{
	}
}
