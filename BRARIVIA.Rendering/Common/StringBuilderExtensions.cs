namespace BRARIVIA.Rendering.Common
{
	/// <summary>
	/// Escape sequences of the control characters as a regular expression writes them (the store's
	/// record writer builds its escaping pattern from them).
	/// </summary>
	public static class StringBuilderExtensions
	{
		public const string NewLine = @"\n";

		public const string Return = @"\r";

		public const string Tab = @"\t";
	}
}
