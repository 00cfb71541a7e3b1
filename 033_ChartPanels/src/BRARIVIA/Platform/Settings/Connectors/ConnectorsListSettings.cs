/*
 * Holds two optional strings, WindowStore and GridStore, under a fixed Key; each property only
 * passes values to its field.
 */
namespace BRARIVIA.Platform.Settings.Connectors;

public class ConnectorsListSettings
{
	public const string Key = "ConnectorsListSettings";

	private string? windowStore;

	private string? gridStore;

	public string? WindowStore
	{
		get => windowStore;
		set => windowStore = value;
	}

	public string? GridStore
	{
		get => gridStore;
		set => gridStore = value;
	}
}
