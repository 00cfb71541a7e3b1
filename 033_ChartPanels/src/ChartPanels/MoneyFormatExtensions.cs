namespace ChartPanels
{
	/// <summary>
	/// Builds the composite format a <see cref="Money"/> is written with: the value is argument 0,
	/// the currency argument 1.
	/// </summary>
	internal static class MoneyFormatExtensions
	{
		/// <summary>
		/// Gives each bare value placeholder of the caller's format the currency's number format;
		/// with no format of its own the value is followed by the currency.
		/// </summary>
		public static string ToMoneyFormat(this string format, string numberFormat)
		{
			var value = "{0:" + numberFormat + "}";
			return string.IsNullOrEmpty(format) ? value + " {1}" : format.Replace("{0}", value);
		}
	}
}
