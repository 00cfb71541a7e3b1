// Files import these namespaces and use nothing from them; a marker keeps each namespace in the
// assembly so that the usings resolve.

namespace OBVENO.Indicators.Filters
{
	internal static class Namespace
	{
	}
}

namespace OBVENO.Indicators.Painter
{
	internal static class Namespace
	{
	}
}

namespace OBVENO.Indicators.Properties
{
	internal static class Namespace
	{
	}
}

namespace SyveFen.Indicators.Technical
{
	internal static class Namespace
	{
	}
}

namespace SyveFen.Drawing
{
	internal static class Namespace
	{
	}
}

namespace Plazas.Market.Footprint.Settings
{
	internal static class Namespace
	{
	}
}

namespace Plazas.Market.Footprint.Headmaps.Properties
{
	internal static class Namespace
	{
	}
}

namespace Plazas.Market.Footprint.HeadMaps.Panel
{
	internal static class Namespace
	{
	}
}

namespace Utils.Windows.Input
{
	internal static class Namespace
	{
	}
}

namespace SyveFen.Misc
{
	internal static class Namespace
	{
	}
}

namespace SyveFen.Infrastructure
{
	internal static class Namespace
	{
	}
}

namespace OBVENO.Types.DataProvider
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Rendering.ControlButtons
{
	internal static class Namespace
	{
	}
}

namespace BRARIVIA.Controls.Chart.Elements
{
	internal static class Namespace
	{
	}
}
