/*
 * Keeps the saved grid layout string for the portfolios list.
 */
namespace BRARIVIA.Platform.Settings.Common;

public class PortfoliosListSettings
{
	private string _gridStore;

	public string GridStore
	{
		get
		{
			return _gridStore;
		}
		set
		{
			_gridStore = value;
		}
	}
}
