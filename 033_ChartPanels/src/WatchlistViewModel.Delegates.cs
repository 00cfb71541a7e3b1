using System;
using System.Collections.Generic;
using System.Linq;
using ChartPanels;
using WatchlistItem = ChartPanels.WatchlistItemViewModel;

/// <summary>
/// The watchlist's selectors, filters and states that its other parts hand to LINQ, SetProperty and
/// Task.Run.
/// </summary>
internal sealed partial class WatchlistViewModel
{
	/// <summary>
	/// One instance of the selectors; the static fields keep the delegates built from it, so a sort
	/// reuses them.
	/// </summary>
	private sealed class CachedDelegates
	{
		public static readonly CachedDelegates Instance = new CachedDelegates();

		public static Func<SortableColumnItem, int>? SelectSortIndex;
		public static Func<SortableColumnItem, bool>? FilterHasSortDirection;

		public static Func<WatchlistItem, string>? SelectDisplayName, SelectLabel, SelectTitle, SelectCaption;
		public static Func<WatchlistItem, string>? SelectHeader, SelectCodeValue, SelectSymbolCode, SelectTicker;
		public static Func<WatchlistItem, string>? SelectSymbol, SelectIdentifierText, SelectKeyText, SelectDescription;

		public static Func<WatchlistItem, decimal?>? SelectDecimalValue01, SelectDecimalValue02, SelectDecimalValue03, SelectDecimalValue04;
		public static Func<WatchlistItem, decimal?>? SelectDecimalValue05, SelectDecimalValue06, SelectDecimalValue07, SelectDecimalValue08;
		public static Func<WatchlistItem, decimal?>? SelectDecimalValue09, SelectDecimalValue10, SelectDecimalValue11, SelectDecimalValue12;
		public static Func<WatchlistItem, decimal?>? SelectDecimalValue13, SelectDecimalValue14, SelectDecimalValue15, SelectDecimalValue16;
		public static Func<WatchlistItem, decimal?>? SelectDecimalValue17, SelectDecimalValue18, SelectDecimalValue19, SelectDecimalValue20;
		public static Func<WatchlistItem, decimal?>? SelectDecimalValue21, SelectDecimalValue22, SelectDecimalValue23, SelectDecimalValue24;

		internal SortableColumnItem Clone(SortableColumnItem column) => new SortableColumnItem(column);

		internal int GetSortIndex(SortableColumnItem column) => column.SortIndex;

		internal bool HasSortDirection(SortableColumnItem column) => column.SortDirection.HasValue;

		internal string GetName(WatchlistItem item) => item.Code;

		internal string GetGroupKey(IGrouping<string, WatchlistItem> group) => group.Key;

		internal WatchlistItem GetGroupFirst(IGrouping<string, WatchlistItem> group) => group.First();

		internal bool IsSelected(WatchlistItem item) => item.IsSelected;

		internal InstrumentFeed GetInstrument(WatchlistItem item) => item.Instrument;

		internal bool HasSecurity(InstrumentFeed? instrument) => instrument != null;

		/// <summary>
		/// An instrument whose feed has not started yet; only those are subscribed.
		/// </summary>
		internal bool IsNotCurrent(InstrumentFeed instrument) => !instrument.IsInitialized();

		internal string GetDisplayName(WatchlistItem item) => item.Name;
		internal string GetLabel(WatchlistItem item) => item.Name;
		internal string GetTitle(WatchlistItem item) => item.Name;
		internal string GetCaption(WatchlistItem item) => item.Name;

		internal string GetCode(WatchlistItem item) => item.Code;
		internal string GetSymbolCode(WatchlistItem item) => item.Code;
		internal string GetTicker(WatchlistItem item) => item.Code;
		internal string ReadCode(WatchlistItem item) => item.Code;

		internal string ReadExchange(WatchlistItem item) => item.Exchange;
		internal string ReadExchangeFallback(WatchlistItem item) => item.Exchange;
		internal string ReadExchangeAlternate(WatchlistItem item) => item.Exchange;
		internal string ReadExchangeBackup(WatchlistItem item) => item.Exchange;

		internal decimal? ReadLastPrice(WatchlistItem item) => item.LastPrice.Value;
		internal decimal? ReadLastPriceCopy(WatchlistItem item) => item.LastPrice.Value;
		internal decimal? ReadLastPriceRetry(WatchlistItem item) => item.LastPrice.Value;
		internal decimal? ReadLastPriceSnapshot(WatchlistItem item) => item.LastPrice.Value;

		internal decimal? ReadLastPriceVolume(WatchlistItem item) => item.LastPriceVolume.Value;
		internal decimal? ReadLastPriceVolumeCopy(WatchlistItem item) => item.LastPriceVolume.Value;
		internal decimal? ReadLastPriceVolumeRetry(WatchlistItem item) => item.LastPriceVolume.Value;
		internal decimal? ReadLastPriceVolumeSnapshot(WatchlistItem item) => item.LastPriceVolume.Value;

		internal decimal? ReadBestBid(WatchlistItem item) => item.BestBid.Value;
		internal decimal? ReadBestBidCopy(WatchlistItem item) => item.BestBid.Value;
		internal decimal? ReadBestBidRetry(WatchlistItem item) => item.BestBid.Value;
		internal decimal? ReadBestBidSnapshot(WatchlistItem item) => item.BestBid.Value;

		internal decimal? ReadBestBidVolume(WatchlistItem item) => item.BestBidVolume.Value;
		internal decimal? ReadBestBidVolumeCopy(WatchlistItem item) => item.BestBidVolume.Value;
		internal decimal? ReadBestBidVolumeRetry(WatchlistItem item) => item.BestBidVolume.Value;
		internal decimal? ReadBestBidVolumeSnapshot(WatchlistItem item) => item.BestBidVolume.Value;

		internal decimal? ReadBestAsk(WatchlistItem item) => item.BestAsk.Value;
		internal decimal? ReadBestAskCopy(WatchlistItem item) => item.BestAsk.Value;
		internal decimal? ReadBestAskRetry(WatchlistItem item) => item.BestAsk.Value;
		internal decimal? ReadBestAskSnapshot(WatchlistItem item) => item.BestAsk.Value;

		internal decimal? ReadBestAskVolume(WatchlistItem item) => item.BestAskVolume.Value;
		internal decimal? ReadBestAskVolumeCopy(WatchlistItem item) => item.BestAskVolume.Value;
		internal decimal? ReadBestAskVolumeRetry(WatchlistItem item) => item.BestAskVolume.Value;
		internal decimal? ReadBestAskVolumeSnapshot(WatchlistItem item) => item.BestAskVolume.Value;
	}

	/// <summary>
	/// The item a SelectedItem change carries to its callback, which shows the item's contract in the
	/// panel's group.
	/// </summary>
	private sealed class ItemChangeContext
	{
		public WatchlistViewModel Owner = null!;
		public WatchlistItem? Item;

		internal void Remove2() => Owner.NavigateToInstrument(Item!);
	}

	/// <summary>
	/// Finds the drawn row under a y: a row starts at its top and is Offset (the row height) high.
	/// </summary>
	private sealed class IndexRangeFilter
	{
		public int Limit;
		public int Offset;

		internal bool IsInRange(KeyValuePair<WatchlistItem, int> row) => row.Value <= Limit && Limit < row.Value + Offset;
	}

	/// <summary>
	/// Matches an instrument against any of the codes (name@exchange).
	/// </summary>
	private sealed class CodeFilterState
	{
		public string[] Symbols = null!;
		public WatchlistViewModel Owner = null!;

		internal bool Matches(InstrumentFeed instrument) => Symbols.Any(code => Owner.MatchesCode(instrument, code));
	}

	/// <summary>
	/// Subscribes the watchlist's instruments to their market data, off the UI thread.
	/// </summary>
	private sealed class InstrumentListState
	{
		public IEnumerable<InstrumentFeed> Securities = null!;
		public WatchlistViewModel Owner = null!;

		internal void Run()
		{
			foreach (var instrument in Securities)
				Owner.contractCache.SubscribeInstrument(instrument);
		}
	}

	/// <summary>
	/// True for a listed item of another contract than the quote's.
	/// </summary>
	private sealed class InstrumentMatcher
	{
		public WatchlistItem Quote = null!;

		internal bool IsOtherInstrument(WatchlistItem item) => item.Instrument.GetContract().Identifier != Quote.Instrument.GetContract().Identifier;
	}

	/// <summary>
	/// The test a dragged item passes against each listed one (ContainsAny): it passes where the listed item is
	/// of another contract, so an item is accepted while the list does not hold its contract yet.
	/// </summary>
	private sealed partial class InstrumentFilter
	{
		internal bool IsSameInstrument(WatchlistItem item) => item.Instrument.GetContract().Identifier != Instrument.Instrument.GetContract().Identifier;
	}
}
