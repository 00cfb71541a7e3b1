namespace Utils.Common.Linq
{
	using System.Collections.Generic;

	public static class CharEnumerableExtensions
	{
		/// <summary>
		/// Joins the characters into one string.
		/// </summary>
		public static string StringConcat(this IEnumerable<char> chars) => string.Concat(chars);
	}
}
