// Files import these namespaces and use nothing from them; a marker keeps each namespace in the
// assembly so that the usings resolve.

namespace BRARIVIA.Docking.Actions
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Docking.Entities
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Docking.Providers.Columns
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Docking.Service
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Docking.Services
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Docking.ViewModels.Panels.Settings
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Admin
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Common
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Diagnostics
{
	internal static class Namespace
	{
	}
}
