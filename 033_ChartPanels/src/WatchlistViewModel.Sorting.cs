/*
 * Builds a multi-key LINQ ordering of the watchlist's ItemsSource from the user's sortable
 * columns. Columns are taken in sort-index order, and those without a sort direction are dropped.
 * Each remaining column of a known type then adds one key: the first starts the ordering with
 * OrderBy or OrderByDescending, and every later one is chained with ThenBy or ThenByDescending.
 * Key selectors are static fields on CachedDelegates that are filled on first use, so repeated
 * sorts reuse the same delegate objects. The result is lazy, and items are read only when the
 * caller enumerates it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ChartPanels;
using WatchlistItem = ChartPanels.WatchlistItemViewModel;

#nullable enable
internal sealed partial class WatchlistViewModel : BRARIVIA.Docking.ViewModels.LoggerSourceViewModelBase, BRARIVIA.Docking.ViewModels.IParameterizedViewModel<BRARIVIA.Platform.Settings.Common.WatchlistSettings>, BRARIVIA.Docking.ViewModels.IClosableViewModel, BRARIVIA.Docking.ViewModels.IWithPanelTitle, BRARIVIA.Docking.ViewModels.IWithDisplayTitle, BRARIVIA.Docking.ViewModels.Panels.ISupportInitialize, IChangeNotifier, IContractHolder, IContentVisibility
{
	/// <summary>
	/// Returns null when no column contributes a key, so a caller can tell "no sort" apart from a
	/// sorted sequence. Example: Code at index 0 ascending, LastPrice at index 1 descending and
	/// Exchange at index 2 with no direction gives ItemsSource ordered by code, then by last price
	/// descending, and Exchange adds nothing.
	/// </summary>
	private IOrderedEnumerable<WatchlistItem>? SortItems(IEnumerable<SortableColumnItem> columns)
	{
		// Stays null until the first contributing column. That null is what makes the branches
		// below start a fresh ordering instead of chaining a secondary key.
		IOrderedEnumerable<WatchlistItem>? sorted = null;

		// The assign-on-null pattern stores the method-group delegate the first time, so later
		// calls reuse it instead of allocating a new delegate on each call. Every key selector
		// below uses the same pattern.
		Func<SortableColumnItem, int> sortIndex = CachedDelegates.SelectSortIndex
			?? (CachedDelegates.SelectSortIndex = CachedDelegates.Instance.GetSortIndex);
		Func<SortableColumnItem, bool> hasDirection = CachedDelegates.FilterHasSortDirection
			?? (CachedDelegates.FilterHasSortDirection = CachedDelegates.Instance.HasSortDirection);

		// OrderBy is stable, so columns sharing a sort index keep their incoming order. Filtering
		// after ordering means priority follows the index alone, whatever columns are removed.
		foreach (SortableColumnItem column in columns.OrderBy(sortIndex).Where(hasDirection))
		{
			// Nullable, so a null value matches neither branch in any case below and leaves sorted
			// unchanged.
			ListSortDirection? direction = column.SortDirection;

			// Column types not listed here add no key and take no priority slot, so the next
			// listed column with a direction becomes the primary key.
			switch (column.Type)
			{
			case InstrumentColumn.Name:
				if (direction == ListSortDirection.Ascending)
				{
					// When sorted is null, the ?. yields null and ?? begins a new ordering over
					// ItemsSource. Otherwise the existing ordering gains a secondary key and the
					// right-hand side is never evaluated. The first-key and later-key cases use
					// separate cached selectors.
					sorted = sorted?.ThenBy(CachedDelegates.SelectDisplayName ?? (CachedDelegates.SelectDisplayName = CachedDelegates.Instance.GetDisplayName))
						?? ItemsSource.OrderBy(CachedDelegates.SelectLabel ?? (CachedDelegates.SelectLabel = CachedDelegates.Instance.GetLabel));
				}
				else if (direction == ListSortDirection.Descending)
				{
					sorted = sorted?.ThenByDescending(CachedDelegates.SelectTitle ?? (CachedDelegates.SelectTitle = CachedDelegates.Instance.GetTitle))
						?? ItemsSource.OrderByDescending(CachedDelegates.SelectCaption ?? (CachedDelegates.SelectCaption = CachedDelegates.Instance.GetCaption));
				}
				break;

			// Same shape as the Name case: one cached selector for chaining after an earlier key
			// and another for starting the ordering, in each direction.
			case InstrumentColumn.Code:
				if (direction == ListSortDirection.Ascending)
				{
					sorted = sorted?.ThenBy(CachedDelegates.SelectHeader ?? (CachedDelegates.SelectHeader = CachedDelegates.Instance.GetCode))
						?? ItemsSource.OrderBy(CachedDelegates.SelectCodeValue ?? (CachedDelegates.SelectCodeValue = CachedDelegates.Instance.GetSymbolCode));
				}
				else if (direction == ListSortDirection.Descending)
				{
					sorted = sorted?.ThenByDescending(CachedDelegates.SelectSymbolCode ?? (CachedDelegates.SelectSymbolCode = CachedDelegates.Instance.GetTicker))
						?? ItemsSource.OrderByDescending(CachedDelegates.SelectTicker ?? (CachedDelegates.SelectTicker = CachedDelegates.Instance.ReadCode));
				}
				break;

			case InstrumentColumn.Exchange:
				if (direction == ListSortDirection.Ascending)
				{
					sorted = sorted?.ThenBy(CachedDelegates.SelectSymbol ?? (CachedDelegates.SelectSymbol = CachedDelegates.Instance.ReadExchange))
						?? ItemsSource.OrderBy(CachedDelegates.SelectIdentifierText ?? (CachedDelegates.SelectIdentifierText = CachedDelegates.Instance.ReadExchangeFallback));
				}
				else if (direction == ListSortDirection.Descending)
				{
					sorted = sorted?.ThenByDescending(CachedDelegates.SelectKeyText ?? (CachedDelegates.SelectKeyText = CachedDelegates.Instance.ReadExchangeAlternate))
						?? ItemsSource.OrderByDescending(CachedDelegates.SelectDescription ?? (CachedDelegates.SelectDescription = CachedDelegates.Instance.ReadExchangeBackup));
				}
				break;

			// The price and volume cases repeat the pattern with four numbered cached selectors
			// each. A ThenBy key is compared only among items already tied on every earlier key,
			// so it never overrides a higher-priority column.
			case InstrumentColumn.LastPrice:
				if (direction == ListSortDirection.Ascending)
				{
					sorted = sorted?.ThenBy(CachedDelegates.SelectDecimalValue01 ?? (CachedDelegates.SelectDecimalValue01 = CachedDelegates.Instance.ReadLastPrice))
						?? ItemsSource.OrderBy(CachedDelegates.SelectDecimalValue02 ?? (CachedDelegates.SelectDecimalValue02 = CachedDelegates.Instance.ReadLastPriceCopy));
				}
				else if (direction == ListSortDirection.Descending)
				{
					sorted = sorted?.ThenByDescending(CachedDelegates.SelectDecimalValue03 ?? (CachedDelegates.SelectDecimalValue03 = CachedDelegates.Instance.ReadLastPriceRetry))
						?? ItemsSource.OrderByDescending(CachedDelegates.SelectDecimalValue04 ?? (CachedDelegates.SelectDecimalValue04 = CachedDelegates.Instance.ReadLastPriceSnapshot));
				}
				break;

			case InstrumentColumn.LastPriceVolume:
				if (direction == ListSortDirection.Ascending)
				{
					sorted = sorted?.ThenBy(CachedDelegates.SelectDecimalValue05 ?? (CachedDelegates.SelectDecimalValue05 = CachedDelegates.Instance.ReadLastPriceVolume))
						?? ItemsSource.OrderBy(CachedDelegates.SelectDecimalValue06 ?? (CachedDelegates.SelectDecimalValue06 = CachedDelegates.Instance.ReadLastPriceVolumeCopy));
				}
				else if (direction == ListSortDirection.Descending)
				{
					sorted = sorted?.ThenByDescending(CachedDelegates.SelectDecimalValue07 ?? (CachedDelegates.SelectDecimalValue07 = CachedDelegates.Instance.ReadLastPriceVolumeRetry))
						?? ItemsSource.OrderByDescending(CachedDelegates.SelectDecimalValue08 ?? (CachedDelegates.SelectDecimalValue08 = CachedDelegates.Instance.ReadLastPriceVolumeSnapshot));
				}
				break;

			case InstrumentColumn.BestBid:
				if (direction == ListSortDirection.Ascending)
				{
					sorted = sorted?.ThenBy(CachedDelegates.SelectDecimalValue09 ?? (CachedDelegates.SelectDecimalValue09 = CachedDelegates.Instance.ReadBestBid))
						?? ItemsSource.OrderBy(CachedDelegates.SelectDecimalValue10 ?? (CachedDelegates.SelectDecimalValue10 = CachedDelegates.Instance.ReadBestBidCopy));
				}
				else if (direction == ListSortDirection.Descending)
				{
					sorted = sorted?.ThenByDescending(CachedDelegates.SelectDecimalValue11 ?? (CachedDelegates.SelectDecimalValue11 = CachedDelegates.Instance.ReadBestBidRetry))
						?? ItemsSource.OrderByDescending(CachedDelegates.SelectDecimalValue12 ?? (CachedDelegates.SelectDecimalValue12 = CachedDelegates.Instance.ReadBestBidSnapshot));
				}
				break;

			case InstrumentColumn.BestBidVolume:
				if (direction == ListSortDirection.Ascending)
				{
					sorted = sorted?.ThenBy(CachedDelegates.SelectDecimalValue13 ?? (CachedDelegates.SelectDecimalValue13 = CachedDelegates.Instance.ReadBestBidVolume))
						?? ItemsSource.OrderBy(CachedDelegates.SelectDecimalValue14 ?? (CachedDelegates.SelectDecimalValue14 = CachedDelegates.Instance.ReadBestBidVolumeCopy));
				}
				else if (direction == ListSortDirection.Descending)
				{
					sorted = sorted?.ThenByDescending(CachedDelegates.SelectDecimalValue15 ?? (CachedDelegates.SelectDecimalValue15 = CachedDelegates.Instance.ReadBestBidVolumeRetry))
						?? ItemsSource.OrderByDescending(CachedDelegates.SelectDecimalValue16 ?? (CachedDelegates.SelectDecimalValue16 = CachedDelegates.Instance.ReadBestBidVolumeSnapshot));
				}
				break;

			case InstrumentColumn.BestAsk:
				if (direction == ListSortDirection.Ascending)
				{
					sorted = sorted?.ThenBy(CachedDelegates.SelectDecimalValue17 ?? (CachedDelegates.SelectDecimalValue17 = CachedDelegates.Instance.ReadBestAsk))
						?? ItemsSource.OrderBy(CachedDelegates.SelectDecimalValue18 ?? (CachedDelegates.SelectDecimalValue18 = CachedDelegates.Instance.ReadBestAskCopy));
				}
				else if (direction == ListSortDirection.Descending)
				{
					sorted = sorted?.ThenByDescending(CachedDelegates.SelectDecimalValue19 ?? (CachedDelegates.SelectDecimalValue19 = CachedDelegates.Instance.ReadBestAskRetry))
						?? ItemsSource.OrderByDescending(CachedDelegates.SelectDecimalValue20 ?? (CachedDelegates.SelectDecimalValue20 = CachedDelegates.Instance.ReadBestAskSnapshot));
				}
				break;

			case InstrumentColumn.BestAskVolume:
				if (direction == ListSortDirection.Ascending)
				{
					sorted = sorted?.ThenBy(CachedDelegates.SelectDecimalValue21 ?? (CachedDelegates.SelectDecimalValue21 = CachedDelegates.Instance.ReadBestAskVolume))
						?? ItemsSource.OrderBy(CachedDelegates.SelectDecimalValue22 ?? (CachedDelegates.SelectDecimalValue22 = CachedDelegates.Instance.ReadBestAskVolumeCopy));
				}
				else if (direction == ListSortDirection.Descending)
				{
					sorted = sorted?.ThenByDescending(CachedDelegates.SelectDecimalValue23 ?? (CachedDelegates.SelectDecimalValue23 = CachedDelegates.Instance.ReadBestAskVolumeRetry))
						?? ItemsSource.OrderByDescending(CachedDelegates.SelectDecimalValue24 ?? (CachedDelegates.SelectDecimalValue24 = CachedDelegates.Instance.ReadBestAskVolumeSnapshot));
				}
				break;
			}
		}

		// The query is deferred, so ItemsSource is enumerated and the selectors run only when the
		// caller iterates it, and item changes made before then show up in the order.
		return sorted;
	}
}
