namespace Utils.Common.Localization
{
	using System.Resources;

	/// <summary>
	/// Utils.Common's own texts (L.resx), looked up by key; an unknown key is returned as it is.
	/// </summary>
	public static class L
	{
		private static readonly ResourceManager Resources = new ResourceManager(typeof(L));

		public static string GetString(string key) => Resources.GetString(key) ?? key;
	}
}
