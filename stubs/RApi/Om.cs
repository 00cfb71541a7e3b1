// Stand-in for the R API (com.omnesys.omne.om), which wraps a native library: only the members the Rithmic connector calls.
namespace com.omnesys.omne.om;

public static class OMErrors
{
	/// <summary>The description of an error code: the stand-in has no table of them, so it names the code.</summary>
	public static string OMgetErrorDesc(int code) => "error " + code;
}
