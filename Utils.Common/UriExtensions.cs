namespace Utils.Common
{
	using System;

	public static class UriExtensions
	{
		/// <summary>The address with one more query parameter, its name and value escaped.</summary>
		public static Uri AddParameter(this Uri uri, string name, string value)
		{
			var builder = new UriBuilder(uri);
			var parameter = Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? string.Empty);
			builder.Query = string.IsNullOrEmpty(builder.Query) ? parameter : builder.Query.TrimStart('?') + "&" + parameter;
			return builder.Uri;
		}
	}
}
