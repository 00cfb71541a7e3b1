/*
 * Holds three mutable strings: Name, a long date and ShortDate. The long date is reached through a
 * getter and setter method rather than a property.
 */
namespace ChartPanels;

internal sealed class DateFormats
{
	private string name;

	private string longDate;

	private string shortDate;

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public string GetLongDate()
	{
		return longDate;
	}

	public void SetLongDate(string value)
	{
		longDate = value;
	}

	public string ShortDate
	{
		get
		{
			return shortDate;
		}
		set
		{
			shortDate = value;
		}
	}
}
