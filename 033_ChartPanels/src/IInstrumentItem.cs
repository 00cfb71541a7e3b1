using System.Windows.Input;
using BRARIVIA.Core.Models;

/// <summary>
/// Contract node in the instrument tree that can be checked and kept in favourites.
/// </summary>
internal interface IInstrumentItem : ISearchableTreeItem
{
	string Name { get; }

	string GroupName { get; }

	string ShortName { get; }

	bool? IsChecked { get; set; }

	bool IsFavorite { get; set; }

	string InstrumentName { get; set; }

	string Code { get; }

	Contract Contract { get; set; }

	int Order { get; set; }

	ICommand FavoriteCommand { get; }
}
