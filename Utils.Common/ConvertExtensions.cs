namespace Utils.Common
{
	using System;
	using System.Globalization;

	public static class ConvertExtensions
	{
		/// <summary>
		/// The value as a decimal (a string read in the invariant culture); null stays null.
		/// </summary>
		public static decimal? ToDecimal(this object value) => value == null ? null : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
	}
}
