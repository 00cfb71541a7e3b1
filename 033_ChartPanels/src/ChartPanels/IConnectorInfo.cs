using System.Windows.Media;
using BRARIVIA.Core;

namespace ChartPanels;

/// <summary>
/// Description of a connector for the selection list.
/// </summary>
internal interface IConnectorInfo
{
	ConnectorSettingsTypes? SettingsTypes { get; }

	string Name { get; }

	string Description { get; }

	/// <summary>
	/// When false, Logo may be null and no logo is shown.
	/// </summary>
	bool HasLogo { get; }

	ImageSource? Logo { get; }

	bool SettingsActionVisible { get; }

	string SettingsActionTitle { get; }
}
