// Files of other parts import these namespaces and use nothing from them; a marker keeps each
// namespace in the assembly so that their usings resolve.

namespace BRARIVIA.Core.Configuration
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Core.Files
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Core.POCO
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Core.Providers
{
	internal static class Namespace
	{
	}
}
