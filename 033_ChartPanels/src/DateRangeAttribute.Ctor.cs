using System;

public sealed partial class DateRangeAttribute
{
	/// <summary>
	/// A date range given by invariant-culture bounds, checked against dates in the current culture.
	/// </summary>
	public DateRangeAttribute(string minimum, string maximum)
		: base(typeof(DateTime), ToLocalizeDatetime(minimum), ToLocalizeDatetime(maximum))
	{
	}
}
