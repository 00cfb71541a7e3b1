// Stand-in for the SBE runtime (namespaces Adaptive.SimpleBinaryEncoding and Org.SbeTool.Sbe.Dll,
// under which the platform's message files import it).
// The files that import these namespaces call nothing from them: the DirectBuffer they use is the
// platform's own BRARIVIA.Core.Sbe.DirectBuffer, found first by name lookup. So the stand-in only
// makes the namespaces exist.

namespace Adaptive.SimpleBinaryEncoding
{
	internal static class Namespace
	{
	}
}

namespace Org.SbeTool.Sbe.Dll
{
	internal static class Namespace
	{
	}
}
