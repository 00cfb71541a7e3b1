// Files import these namespaces and use nothing from them; a marker keeps each namespace in the
// assembly so that the usings resolve.

namespace Utils.Common.Attributes
{
	internal static class Namespace
	{
	}
}

namespace Utils.Common.Exceptions
{
	internal static class Namespace
	{
	}
}

namespace Utils.Common.Localization.Attributes
{
	internal static class Namespace
	{
	}
}

namespace Utils.Common.Memory
{
	internal static class Namespace
	{
	}
}

namespace Utils.Common.Sockets
{
	internal static class Namespace
	{
	}
}

namespace Utils.Common.TypeConverters
{
	internal static class Namespace
	{
	}
}

namespace Utils.ValidationAttributes
{
	internal static class Namespace
	{
	}
}

namespace Utils.Common.Logger
{
	internal static class Namespace
	{
	}
}

namespace Utils.Common.Extension
{
	internal static class Namespace
	{
	}
}

namespace Utils.Common.ViewModels
{
	internal static class Namespace
	{
	}
}

namespace Utils.Common.Ui.Interfaces
{
	internal static class Namespace
	{
	}
}
