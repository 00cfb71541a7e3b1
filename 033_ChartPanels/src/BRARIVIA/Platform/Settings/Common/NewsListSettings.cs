/*
 * Settings for a news list view: the saved grid layout plus the shared news display options.
 */
namespace BRARIVIA.Platform.Settings.Common;

public class NewsListSettings
{
	private string _gridLayout;

	private CommonNewsSettings _commonSettings;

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

	public CommonNewsSettings CommonSettings
	{
		get
		{
			return _commonSettings;
		}
		set
		{
			_commonSettings = value;
		}
	}

	public NewsListSettings()
	{
		// Creating a CommonNewsSettings here gives the list its count, refresh and font defaults
		// and keeps CommonSettings non-null until a setter replaces it.
		CommonSettings = new CommonNewsSettings();
	}
}
