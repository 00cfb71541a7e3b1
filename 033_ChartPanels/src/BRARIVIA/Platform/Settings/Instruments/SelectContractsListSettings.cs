/*
 * Holds two optional strings, one for a window and one for a favorites grid, under a fixed Key;
 * each property only passes values through.
 */
namespace BRARIVIA.Platform.Settings.Instruments;

public class SelectContractsListSettings
{
	public const string Key = "SelectContractsListSettings";

	private string? windowStore;

	private string? favoriteGridStore;

	public string? WindowStore
	{
		get => windowStore;
		set => windowStore = value;
	}

	public string? FavoriteGridStore
	{
		get => favoriteGridStore;
		set => favoriteGridStore = value;
	}
}
