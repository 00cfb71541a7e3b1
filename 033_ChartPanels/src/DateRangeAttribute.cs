using System;
using System.Globalization;
using System.ComponentModel.DataAnnotations;

public sealed partial class DateRangeAttribute : RangeAttribute 
{
	/// <summary>
	/// A date range given as invariant-culture strings, checked against the current culture's text.
	/// </summary>
	public DateRangeAttribute(string minimum, string maximum)
		: base(typeof(DateTime), ToLocalizeDatetime(minimum), ToLocalizeDatetime(maximum))
	{
	}

	/// <summary>
	/// Converts an invariant-culture date string into current-culture text. Unparseable input gives
	/// the current local time instead of an error.
	/// </summary>
	static string ToLocalizeDatetime(string value)
	{
		if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var result))
		{
			return result.ToString(CultureInfo.CurrentCulture);
		}
		
		return DateTime.Now.ToString(CultureInfo.CurrentCulture);
	}
}
