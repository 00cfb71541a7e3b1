namespace BRARIVIA.Sbe.Properties
{
	/// <summary>
	/// The part's texts that its settings use (no resource file of this part is at hand).
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// The server address a new settings object starts with: this machine, where a simulation server is run.
		/// </summary>
		internal const string DefaultAddress = "127.0.0.1:5100";

		internal const string SbeConnection_Format_Login0_EndPoint1 = "{0} ({1})";
	}
}
