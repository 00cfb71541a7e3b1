// Stand-in for the R API (com.omnesys.omne.om), which wraps a native library: only the members the Rithmic connector calls.
namespace com.omnesys.omne.om;

public static class Constants
{
}
