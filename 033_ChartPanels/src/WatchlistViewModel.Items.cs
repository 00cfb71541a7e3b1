/*
 * Manages the watchlist's rows: selecting and range-selecting visible items, hit-testing a
 * vertical offset to a row, and adding instruments found by code or taken from queued contracts.
 * New items go through AddInstruments, which enforces MaximumInstrumentCount and drops duplicates
 * before RegisterItems subscribes to them, appends them to ItemsSource under syncLock and starts a
 * background update. Contracts arrive through EnqueueContract, which queues them and notifies
 * change listeners; FlushPendingContracts later turns them into items. Collection and settings
 * callbacks keep the count, scroll maximum and title in step, and any change to an item sets
 * HasChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ChartPanels;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using Utils.Common;

internal sealed partial class WatchlistViewModel
{
    public WatchlistItemViewModel SelectLastItem(bool byClick)
    {
        IList<WatchlistItemViewModel> items = GetVisibleItems();
        var last = items.LastOrDefault();
        // With no visible items, nothing is selected and the current SelectedItem is returned
        // unchanged.
        if (last == null)
            return SelectedItem;

        SelectItem(items, last, byClick, true);
        return last;
    }

    public WatchlistItemViewModel ExtendSelectionToFirst(WatchlistItemViewModel current, bool select)
    {
        IList<WatchlistItemViewModel> items = GetVisibleItems();
        var first = items.FirstOrDefault();
        if (first == null)
            return SelectedItem;

        // Selects or clears the range between current and the first visible item; the first item
        // is returned as the new anchor.
        SelectRange(items, current, first, select);
        return first;
    }

    public WatchlistItemViewModel ExtendSelectionToLast(WatchlistItemViewModel current, bool select)
    {
        IList<WatchlistItemViewModel> items = GetVisibleItems();
        var last = items.LastOrDefault();
        if (last == null)
            return SelectedItem;

        SelectRange(items, current, last, select);
        return last;
    }

    public void ToggleSelection(WatchlistItemViewModel instrument, bool autoUpdate)
    {
        // SelectedItems is kept in step with each item's flag, so the item is added or removed
        // according to its new state.
        instrument.IsSelected = !instrument.IsSelected;
        if (instrument.IsSelected)
            SelectedItems.Add(instrument);
        else
            SelectedItems.Remove(instrument);
        SelectedItem = instrument;
        HasChanged = true;
        // Callers that toggle several items can pass false and notify once at the end.
        if (autoUpdate)
            NotifyChanged();
    }

    public WatchlistItemViewModel FindItemAtOffset(int x, int y)
    {
        var filter = new IndexRangeFilter();
        filter.Limit = y;
        WatchlistItemViewModel item;
        lock (syncLock)
        {
            filter.Offset = CommonSettings.RowHeight;
            // The lock is the same one RegisterItems holds while appending. The first entry that
            // IsInRange accepts for the offset y, with a row height of CommonSettings.RowHeight,
            // wins. If no entry matches, the default pair gives a null key.
            item = itemIndexMap.FirstOrDefault(filter.IsInRange).Key;
        }
        return item;
    }

    public void AddInstrumentsByCodes(string[] codes)
    {
        // Both steps are deferred: the lookup and item creation run when AddInstruments enumerates
        // the sequence.
        IEnumerable<WatchlistItemViewModel> items = FindInstruments(codes).Select(CreateItem);
        AddInstruments(items, false);
    }

    public IEnumerable<InstrumentFeed> FindInstruments(string[] codes)
    {
        var filter = new CodeFilterState();
        filter.Symbols = codes;
        filter.Owner = this;
        // The check runs after the assignment, so a null codes array throws here, before any
        // lookup is built.
        if (filter.Symbols == null)
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255296));

        // The query is lazy, so the cache is filtered only when the result is enumerated.
        return contractCache.Instruments.Where(filter.Matches);
    }

    public bool ContainsAny(WatchlistItemViewModel[] instruments)
    {
        // A null array and an empty array both give false.
        if (instruments == null)
            return false;

        return instruments.Any(IsCompatibleInstrument);
    }

    public WatchlistItemViewModel[] AddInstruments(IEnumerable<WatchlistItemViewModel> instruments, bool select)
    {
        // When the list is already full, the user is told and nothing is added.
        if (ItemsSource.Count >= MaximumInstrumentCount)
        {
            DialogExtensions3.ShowConfiguredMessageBox(this, Strings.NoAddedInstrumentsToWatchlistByLimit.Put(MaximumInstrumentCount), DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Information, EmbeddedStringLoader.Lookup(1805337803));
            return Array.Empty<WatchlistItemViewModel>();
        }

        // Items are grouped by the CachedDelegates selectors, so only one item per group is kept.
        // The dictionary is used again below to copy each source item's selection flag.
        var groupedItems = instruments
            .GroupBy(CachedDelegates.Instance.GetName)
            .ToDictionary(CachedDelegates.Instance.GetGroupKey, CachedDelegates.Instance.GetGroupFirst);
        var distinctItems = groupedItems.Values;
        var newItems = distinctItems.Where(AllItemsMatch).ToArray();
        // When every candidate fails AllItemsMatch, the message names the single code or uses a
        // generic text for several.
        if (newItems.Length == 0)
        {
            string message = distinctItems.Count == 1
                ? Strings.InstrumentAlreadyWatching.Put(distinctItems.First().Code)
                : Strings.SelectedInstrumentsAlreadyWatching;
            DialogExtensions3.ShowConfiguredMessageBox(this, message, DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Information, EmbeddedStringLoader.Lookup(1805337803));
            return Array.Empty<WatchlistItemViewModel>();
        }

        int freeSlots = MaximumInstrumentCount - ItemsSource.Count;
        // Only what fits is added. For example, with a maximum of 100 and 98 items, 5 candidates
        // give freeSlots 2, so the first 2 are registered. This branch returns before the
        // selection is rebuilt.
        if (freeSlots < newItems.Length)
        {
            newItems = newItems.Take(freeSlots).ToArray();
            RegisterItems(newItems);
            DialogExtensions3.ShowConfiguredMessageBox(this, Strings.AddedAnyInstrumentsToWatchlistByLimit.Put(freeSlots, MaximumInstrumentCount), DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Information, EmbeddedStringLoader.Lookup(1805337803));
            return newItems;
        }

        RegisterItems(newItems);
        // The previous selection is cleared so that only the newly added items that were selected
        // stay selected.
        ClearSelection(false);
        foreach (var item in newItems)
        {
            if (groupedItems.TryGetValue(item.Code, out var source))
                item.IsSelected = source.IsSelected;
        }
        SelectedItems.AddRange(newItems.Where(CachedDelegates.Instance.IsSelected));

        if (select)
        {
            var first = SelectedItems.FirstOrDefault();
            // Scrolls only when at least one new item came in selected.
            if (first != null)
                ScrollIntoView(GetVisibleItems(), first);
        }
        HasChanged = true;
        return newItems;
    }

    public void FlushPendingContracts()
    {
        if (contractIdentifiers == null)
            return;

        // The snapshot is taken first, and then exactly that many entries are dequeued. Contracts
        // enqueued after the snapshot stay in the queue for a later flush.
        Contract[] ticks = pendingContracts.ToArray();
        for (int i = 0; i < ticks.Length; i++)
            pendingContracts.TryDequeue(out _);

        // Contracts not in the contract list, and entries without a security, are dropped before
        // items are created.
        WatchlistItemViewModel[] items = ticks
            .Where(IsInContractList)
            .Select(GetContractEntry)
            .Where(CachedDelegates.Instance.HasSecurity)
            .Select(CreateItem)
            .ToArray();
        if (items.Length != 0)
            AddInstruments(items, false);
    }

    private void RegisterItems(WatchlistItemViewModel[] instruments)
    {
        foreach (var instrument in instruments)
        {
            // Each item is hooked to OnItemChanged and given this view model as parent before it
            // becomes visible in ItemsSource.
            instrument.AddValueChanged(OnItemChanged);
            instrument.SetParentViewModel(this);
        }
        lock (syncLock)
        {
            ItemsSource.AddRange(instruments);
        }
        // Instrument data is refreshed in the background for the newly registered items.
        ScheduleInstrumentUpdate(instruments.Select(CachedDelegates.Instance.GetInstrument));
    }

    private void ScrollIntoView(IList<WatchlistItemViewModel> instruments, WatchlistItemViewModel selected)
    {
        int rowHeight = CommonSettings.RowHeight;
        // firstVisible is the index of the top visible row. For example, scroll 100 with a row
        // height of 20 gives 5.
        int firstVisible = (int)Math.Max(VerticalScrollValue / rowHeight, 0d);
        int index = instruments.IndexOf(selected);
        if (firstVisible > index)
            VerticalScrollValue = index * rowHeight;

        if (index >= firstVisible + Math.Max(CanvasHeight / rowHeight, 0))
            VerticalScrollValue = Math.Max(index - (Math.Max(CanvasHeight / rowHeight, 0) - 1), 0) * rowHeight;
    }

    private void ScheduleInstrumentUpdate(IEnumerable<InstrumentFeed> instruments)
    {
        var state = new InstrumentListState();
        state.Securities = instruments;
        state.Owner = this;
        // The filter is deferred, so IsNotCurrent is evaluated on the worker thread when Run
        // enumerates. The task is not awaited.
        state.Securities = state.Securities.Where(CachedDelegates.Instance.IsNotCurrent);
        Task.Run(new Action(state.Run));
    }

    private void EnqueueContract(Contract contract)
    {
        pendingContracts.Enqueue(contract);
        // Listeners are told that contracts are waiting; nothing is converted here.
        RaiseChanged();
    }

    public void AddChangeListener(EventHandler handler)
    {
        EventHandler current = changeHandler;
        EventHandler previous;
        do
        {
            previous = current;
            var combined = (EventHandler)Delegate.Combine(previous, handler);
            // Lock-free add: if another thread replaced changeHandler after it was read, the
            // exchange fails and the combine is retried on the newer value.
            current = Interlocked.CompareExchange(ref changeHandler, combined, previous);
        }
        while (current != previous);
    }

    public void RemoveChangeListener(EventHandler handler)
    {
        EventHandler current = changeHandler;
        EventHandler previous;
        do
        {
            previous = current;
            var remaining = (EventHandler)Delegate.Remove(previous, handler);
            // Same retry loop as AddChangeListener, using Delegate.Remove.
            current = Interlocked.CompareExchange(ref changeHandler, remaining, previous);
        }
        while (current != previous);
    }

    private void RaiseChanged()
    {
        // The null-conditional operator reads the field once, so a listener removed at the same
        // moment cannot cause a null dereference.
        changeHandler?.Invoke(this, EventArgs.Empty);
    }

    private PanelParameter CreatePanelParameter()
    {
        var parent = this.GetParentViewModel<IPanelViewModel>();
        // The new panel opens in the selected group, centred on the parent panel and with the
        // parent's topmost state.
        return new PanelParameter
        {
            GroupIndex = PanelContractExtensions.GetSelectedGroup(this),
            CenterByPanel = parent,
            Topmost = parent.ActualTopmost
        };
    }

    private void NavigateToInstrument(WatchlistItemViewModel item)
    {
        // A null item is ignored, so there is no navigation.
        if (item == null)
            return;

        InstrumentFeed instrument = item.Instrument;
        PanelContractExtensions.ApplyContract(this, instrument.GetContract());
    }

    private void OnItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        var source = (ICollection<WatchlistItemViewModel>)sender;
        InstrumentsCount = source.Count;
        // The scroll range covers every row. For example, 30 rows of height 20 give 600.
        VerticalScrollMaximum = CommonSettings.RowHeight * source.Count;
        HasChanged = true;
    }

    private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        string propertyName = e.PropertyName;
        // Only two settings are handled: one refreshes the title and the other the scroll range.
        // Any other property is ignored.
        if (propertyName == EmbeddedStringLoader.Lookup(1805332050))
        {
            UpdateDisplayTitle();
            return;
        }

        if (propertyName == EmbeddedStringLoader.Lookup(1805383381))
            UpdateScrollMaximum();
    }

    private void UpdateScrollMaximum()
    {
        VerticalScrollMaximum = CommonSettings.RowHeight * ItemsSource.Count;
    }

    private void UpdateDisplayTitle()
    {
        string variable = CommonSettings.Name;
        // A blank or whitespace name falls back to the default title. Otherwise the trimmed name
        // is formatted into the title.
        DisplayTitle = StringExtensions.IsNullOrWhiteSpace(variable) ? BRARIVIA.Localization.Strings.Watchlist
            : BRARIVIA.Localization.Strings.WatchlistTitleFormat.Put(variable.Trim());
    }

    private bool MatchesCode(InstrumentFeed instrument, string identifier)
    {
        // "ABC@XYZ" must match both name and exchange code, and "ABC" matches the name on any
        // exchange. Empty pieces are dropped, so "@" gives no parts and false, and any part after
        // the second is ignored.
        string[] parts = identifier.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return false;

        string name = parts[0];
        string code = parts.Length > 1 ? parts[1] : null;
        return instrument.Name == name
               && (code == null || instrument.Exchange.Code == code);
    }

    private void DisposeItems(IEnumerable<WatchlistItemViewModel> instruments)
    {
        foreach (var instrument in instruments)
        {
            // Each item is unsubscribed before it is disposed, so it stops raising OnItemChanged
            // into this view model.
            instrument.RemoveValueChanged(OnItemChanged);
            instrument.Dispose();
        }
    }

    private WatchlistItemViewModel CreateItem(InstrumentFeed instrument)
    {
        // The item is parented and subscribed here. RegisterItems subscribes and parents again
        // when it is added.
        var item = new WatchlistItemViewModel(instrumentCatalog, instrument).SetParentViewModel(this);
        item.AddValueChanged(OnItemChanged);
        return item;
    }

    private void OnItemChanged(object? sender, EventArgs e)
    {
        // Any change to any item marks the whole watchlist as modified.
        HasChanged = true;
    }
}
