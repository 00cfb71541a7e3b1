/*
 * Keeps the saved grid layout string for the orders list.
 */
namespace BRARIVIA.Platform.Settings.Common;

public class OrdersListSettings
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
