/*
 * Holds a position view's name and whether its filter panel is shown; the panel starts visible
 * while the name starts null.
 */
namespace BRARIVIA.Platform.Settings.Common;

public class PositionsCommonSettings
{
	private string _name;

	private bool _showFilterPanel = true;

	public string Name
	{
		get
		{
			return _name;
		}
		set
		{
			_name = value;
		}
	}

	public bool ShowFilterPanel
	{
		get
		{
			return _showFilterPanel;
		}
		set
		{
			_showFilterPanel = value;
		}
	}

	public PositionsCommonSettings()
	{
	}
}
