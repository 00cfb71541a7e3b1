/*
 * Keeps the saved grid layout string for the trades table.
 */
namespace BRARIVIA.Platform.Settings.Common;

public class MyTradesTableSettings
{
	private string _gridLayout;

	public string GridLayout
	{
		get
		{
			return _gridLayout;
		}
		set
		{
			_gridLayout = value;
		}
	}
}
