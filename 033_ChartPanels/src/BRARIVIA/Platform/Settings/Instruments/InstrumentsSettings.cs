/*
 * Stores the favorite contracts and an optional grid settings string under the fixed Key
 * "Instruments".
 */
using System.Collections.Generic;

namespace BRARIVIA.Platform.Settings.Instruments;

public class InstrumentsSettings
{
	public const string Key = "Instruments";

	private ICollection<FavoriteContract> favoriteContracts;

	private string? favoritesGridSettings;

	public ICollection<FavoriteContract> FavoriteContracts
	{
		get => favoriteContracts;
		set => favoriteContracts = value;
	}

	public string? FavoritesGridSettings
	{
		get => favoritesGridSettings;
		set => favoritesGridSettings = value;
	}

	/// <summary>
	/// The collection starts as an empty List, so callers can add favorites to it without first
	/// checking for null.
	/// </summary>
	public InstrumentsSettings()
	{
		FavoriteContracts = new List<FavoriteContract>();
	}
}
