/*
 * Manages a watchlist panel's item selection, settings round trip and lifecycle.
 * ParameterOnChanged disposes the old items, applies the stored columns and keeps the contract
 * identifiers. Outside Restore mode it also builds the items, selects the stored contract and
 * schedules instrument updates; in Restore mode, building waits for Initialize. GetParameter
 * writes the items, selected contract, columns and common settings back out. The selection helpers
 * clear the old selection, mark the new items, scroll to the target and flag the panel as changed.
 */
using System.Collections.Generic;
using System.Linq;
using ChartPanels;
using DevExpress.Mvvm.Native;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.Common;
using ListPriceLevel = ChartPanels.WatchlistItemViewModel;

internal sealed partial class WatchlistViewModel : 
	LoggerSourceViewModelBase,
	IParameterizedViewModel<WatchlistSettings>, 
	IClosableViewModel, 
	IWithPanelTitle,
	IWithDisplayTitle,
	ISupportInitialize,
	IChangeNotifier,
	IContractHolder,
	IContentVisibility
{
	public IReplayPlayer ReplayStateListener => ReplayStateListenerBehavior;

	Contract IContractHolder.Contract
	{
		get => contract;
		set => contract = value;
	}

	public object PanelTitle
	{
		get => currentState;
		set => currentState = value;
	}

	public bool IsContentVisible
	{
		get => contentVisible;
		set => SetValue(ref contentVisible, value);
	}

	private IEnumerable<ListPriceLevel> CreateItems(IEnumerable<ContractIdentifier> instrumentIdentifiers)
	{
		// Identifiers the contract cache cannot resolve are skipped, so there can be fewer items
		// than identifiers. The sequence is lazy and creates new items each time it is enumerated.
		return instrumentIdentifiers.Select(contractCache.FindInstrumentByIdentifier).Where(instrument => instrument is not null).Select(CreateItem);
	}

	public void SelectContract(ContractIdentifier instrumentIdentifier)
	{
		var instrument = ItemsSource.FirstOrDefault(item => item.Instrument.GetContract().Identifier == instrumentIdentifier);
		// An identifier with no matching item leaves the current selection as it is.
		if (instrument is null) return;

		SelectItem(instrument, true, false);
	}

	private IList<ListPriceLevel> GetVisibleItems()
	{
		var collection = ColumnsSource;
		var orderedPriceLevels = SortItems(collection.Where(column => column.Visible));
		// Falls back to ItemsSource when SortItems returns null.
		return (IList<ListPriceLevel>)orderedPriceLevels?.ToList() ?? ItemsSource;
	}

	/// <summary>
	/// Selects the inclusive span between the anchor selectedValue and priceLevel. For example, an
	/// anchor at index 5 and a target at 2 select 2 through 5. A null anchor selects only
	/// priceLevel. A missing index (-1) is raised to 0, so an anchor of -1 and a target of 3 select
	/// 0 through 3.
	/// </summary>
	private void SelectRange(IList<ListPriceLevel> items, ListPriceLevel selectedValue, ListPriceLevel priceLevel, bool isOnLoaded)
	{
		ClearSelection(false);
		var start_int = items.IndexOf(selectedValue ?? priceLevel);
		var end_int = items.IndexOf(priceLevel);

		var i = Math.Max(Math.Min(start_int, end_int), 0);
		while (i <= Math.Max(end_int, start_int))
		{
			var id = items[i];
			SelectedItems.Add(id);
			id.IsSelected = true;

			i++;
		}

		SelectedItem = priceLevel;

		ScrollIntoView(items, priceLevel);
		HasChanged = true;

		if (isOnLoaded) NotifyChanged();
	}

	/// <summary>
	/// No selected item counts as index -1, so an offset of +1 gives the first item. A result past
	/// the end is clamped to the last item, and a result below 0 gives null.
	/// </summary>
	private ListPriceLevel GetAdjacentItem(IList<ListPriceLevel> items, int i)
	{
		if (items.Count == 0) return null;
		var index = SelectedItem != null ? items.IndexOf(SelectedItem) : -1;
		index += i;
		return index < 0 ? null : items[Math.Min(index, items.Count - 1)];
	}

	private void SelectItem(IList<ListPriceLevel> items, ListPriceLevel priceLevel, bool isOnLoaded, bool isByClick)
	{
		ClearSelection(false);

		// Only a click moves SelectedItem. Otherwise the item is kept in lastSelectedItem and a
		// property change is raised instead.
		if (isByClick) SelectedItem = priceLevel;
		else
		{
			lastSelectedItem = priceLevel;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805382274));
		}

		SelectedItems.Add(priceLevel);
		priceLevel.IsSelected = true;

		ScrollIntoView(items, priceLevel);
		HasChanged = true;

		if (isOnLoaded) NotifyChanged();
	}

	void IParameterizedViewModel<WatchlistSettings>.ParameterOnChanged(ParameterSource mode, WatchlistSettings data)
	{
		// Old items are disposed before the collection is cleared.
		DisposeItems(ItemsSource);
		CommonSettings.Model = data;
		ItemsSource.Clear();

		contractIdentifiers = InstrumentExtensions2.GetContractIdentifiers(data);

		var columns = data.Columns;
		if (columns is not null)
		{
			ResourceHelpers.ApplyColumnSettings(ColumnsSource, columns);
		}

		if (mode == ParameterSource.Restore)
		{
			// Leaving isInitialized false lets Initialize build the items later from
			// contractIdentifiers.
			isInitialized = false;
			return;
		}

		isInitialized = true;
		// Materialized once, so the same instances are added, selected and passed to
		// ScheduleInstrumentUpdate.
		var clonedItems = CreateItems(contractIdentifiers).ToArray();

		ItemsSource.AddRange(clonedItems);
		if (InstrumentExtensions2.GetSelectedContractIdentifier(data) is { } selectedContractIdentifier)
		{
			SelectContract(selectedContractIdentifier);
		}

		ScheduleInstrumentUpdate(clonedItems.Select(priceLevel => priceLevel.Instrument));
	}

	WatchlistSettings IParameterizedViewModel<WatchlistSettings>.GetParameter(ParameterTargets targets)
	{
		var contract = ItemsSource.Select(priceLevel => priceLevel.Instrument.GetContract().Identifier).ToArray();
		// A contract linked to the panel takes precedence over the list's selected item.
		var selectedContractIdentifier = PanelContractExtensions.GetFirstContract(this)?.Identifier ?? SelectedItem?.Instrument.GetContract().Identifier;
		// OfType<long> drops any ObvenoId values that are not long, such as nulls.
		var settings = new WatchlistSettings
		{
			ContractIdentifiers = contract,
			Contracts = contract.Select(x => x.ObvenoId).OfType<long>().ToArray(),
			SelectedContractIdentifier = selectedContractIdentifier,
			SelectedContractId = selectedContractIdentifier?.ObvenoId,
			Columns = ColumnsSource.Select(column => column.CreateSettings()).OfType<WatchlistColumnSettings>().ToArray(),
		};
		CommonSettings.CopyTo(settings);
		return settings;
	}

	ClosingResponse IClosableViewModel.RequestClose(CloseReason reason)
	{
		return new ClosingResponse();
	}

	void IClosableViewModel.OnClose(CloseReason reason)
	{
		// Unsubscribing first stops new contracts from being enqueued after the items are
		// disposed.
		contractFeed.NewContract -= EnqueueContract;
		DisposeItems(ItemsSource);
	}

	void ISupportInitialize.Initialize()
	{
		// Skips the build if ParameterOnChanged already built the items outside Restore mode.
		if (isInitialized)
		{
			return;
		}

		var clonedInitialContractIdentifiers = contractIdentifiers;
		isInitialized = true;

		var newItems = CreateItems(clonedInitialContractIdentifiers);
		AddInstruments(newItems, false);
	}

	public void NotifyChanged()
	{
		HasChanged = true;
		changedCallback?.Invoke();
	}
}
