using BRARIVIA.Core.Models;

/// <summary>
/// A contract's node in the instrument selection tree (FavoriteInstrumentBase): the contract, and
/// whether and in which place it is among the favourites.
/// </summary>
internal interface IInstrumentItem : ISearchableTreeItem
{
	Contract Contract { get; }

	string InstrumentName { get; }

	string Code { get; }

	bool IsFavorite { get; set; }

	int Order { get; set; }
}
