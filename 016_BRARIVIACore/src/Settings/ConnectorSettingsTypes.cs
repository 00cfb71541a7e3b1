namespace BRARIVIA.Core;

/// <summary>
/// What the connection dialog asks of a connector's settings.
/// </summary>
public enum ConnectorSettingsTypes
{
	None,
	LoginAndPassword,
	SettingsOnly,
	Both,
	ConnectorPlugin
}
