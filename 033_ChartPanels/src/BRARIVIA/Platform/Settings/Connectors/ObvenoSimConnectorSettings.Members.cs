namespace BRARIVIA.Platform.Settings.Connectors;

public sealed partial class ObvenoSimConnectorSettings
{
	/// <summary>
	/// For the settings serializer, which restores ServerDescriptionId; the server constructor
	/// chains here.
	/// </summary>
	public ObvenoSimConnectorSettings()
	{
	}
}
