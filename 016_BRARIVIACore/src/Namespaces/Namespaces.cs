// Files of other parts (014, 021, 033) import these namespaces and use nothing from them; a marker keeps each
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

namespace BRARIVIA.Core.Commands
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Core.Securities
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Core.Settings
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Core.CommandImpl
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Core
{
	/// <summary>
	/// A file imports this class's static members (<c>using static</c>) and uses none; it is here so
	/// that the using resolves.
	/// </summary>
	public static class ServiceLocator
	{
	}
}
