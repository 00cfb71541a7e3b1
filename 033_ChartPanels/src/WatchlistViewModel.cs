/*
 * Manages a watchlist panel: its instrument rows, column layout, selection, scroll and canvas
 * sizes, and the commands that add or remove instruments or open other panels for the selected
 * one. The constructor checks every dependency and seeds the columns from the static defaults. It
 * then subscribes to item collection changes, settings changes and the security provider's
 * NewContract event, and hands the seven instrument commands to a replay panel model. Those
 * commands are enabled only while that replay behavior reports AllowChangeInstrument. The public
 * selection methods first take a snapshot of the visible items, then pass it to shared selection
 * helpers.
 */
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.SystemStatistics.Amplitude;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Input;

[System.Runtime.InteropServices.Guid("54A84465-5B6A-47E1-A491-51AAA93BC11B")]
internal sealed partial class WatchlistViewModel : LoggerSourceViewModelBase, IParameterizedViewModel<WatchlistSettings>, IClosableViewModel, IWithPanelTitle, IWithDisplayTitle, BRARIVIA.Docking.ViewModels.Panels.ISupportInitialize, IChangeNotifier, IContractHolder, IContentVisibility
{
	private readonly HistoryMarketDataSource contractCache;

	private readonly ISecurityProvider contractFeed;

	private readonly IConnectorRegistry instrumentCatalog;

	private WatchlistItemViewModel lastSelectedItem;

	/// <summary>
	/// The list behind SelectedItems; ClearSelection empties this same instance in place, so
	/// clearing it raises no SelectedItems property change.
	/// </summary>
	private List<WatchlistItemViewModel> selectedItemList;

	private string displayTitleText;

	private int instrumentTotal;

	private ContractIdentifier[] contractIdentifiers;

	private bool isInitialized;

	private double scrollMaximum;

	/// <summary>
	/// Plain flag with no change notification; ClearSelection, the reset-columns command and other
	/// callers set it to true.
	/// </summary>
	private bool hasChangedFlag;

	/// <summary>
	/// Multicast delegate that is only ever updated through the compare-exchange loops in
	/// AddChangedListener and RemoveChangedListener, never by a plain assignment.
	/// </summary>
	private Action changedCallback;

	private bool isFocusedState;

	private readonly ConcurrentQueue<Contract> pendingContracts = new ConcurrentQueue<Contract>();

	private readonly Dictionary<WatchlistItemViewModel, int> itemIndexMap = new Dictionary<WatchlistItemViewModel, int>();

	private readonly object syncLock = new object();

	/// <summary>
	/// Readonly, so the cap is fixed at 500 for the life of the instance; it is published as
	/// MaximumInstrumentCount.
	/// </summary>
	private readonly int instrumentLimit = 500;

	private Contract contract;

	private object currentState;

	private readonly IReplayPlayer replayBehavior;

	private readonly WatchlistSettingsViewModel commonSettings;

	private readonly DXObservableCollection<WatchlistItemViewModel> itemsCollection;

	private readonly ObservableCollection<SortableColumnItem> columnsCollection;

	private int canvasWidthValue;

	private int canvasHeightValue;

	private double scrollValue;

	private bool contentVisible = true;

	private readonly PanelViewModel panelModel;

	/// <summary>
	/// This format and farTextFormat differ only in horizontal alignment; both centre text
	/// vertically and cut overlong text with an ellipsis.
	/// </summary>
	private readonly RenderStringFormat defaultStringFormat = new RenderStringFormat
	{
		Alignment = StringAlignment.Near,
		LineAlignment = StringAlignment.Center,
		Trimming = StringTrimming.EllipsisCharacter
	};

	private readonly RenderStringFormat farTextFormat = new RenderStringFormat
	{
		Alignment = StringAlignment.Far,
		LineAlignment = StringAlignment.Center,
		Trimming = StringTrimming.EllipsisCharacter
	};

	private EventHandler changeHandler;

	private readonly IDelegateCommand addInstrumentCommand;

	private readonly IDelegateCommand deleteInstrumentCommand;

	private readonly IDelegateCommand openChartCommand;

	private readonly IDelegateCommand openSmartDOMCommand;

	private readonly IDelegateCommand openSmartTapeCommand;

	private readonly IDelegateCommand openBidAskTapeCommand;

	private readonly IDelegateCommand openAllPriceCommand;

	private readonly ICommand resetColumnsCommand;

	private readonly ICommand focusRequestCommand;

	public WatchlistViewModel(HistoryMarketDataSource historySource, IAmplitudeService amplitudeService, ISecurityProvider securityProvider, IConnectorRegistry connectorRegistry, IMessenger messenger, PanelViewModel panelViewModel)
	{
		// Each dependency is checked before any field is assigned or any event is subscribed, so a
		// null argument throws before the instance is hooked into anything.
		if (historySource == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255207));
		}
		if (amplitudeService == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255218));
		}
		if (securityProvider == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255225));
		}
		if (connectorRegistry == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255172));
		}
		if (messenger == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255187));
		}
		if (panelViewModel == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255198));
		}
		panelModel = panelViewModel;
		contractCache = historySource;
		contractFeed = securityProvider;
		instrumentCatalog = connectorRegistry;
		SelectedItems = new List<WatchlistItemViewModel>();
		itemsCollection = new DXObservableCollection<WatchlistItemViewModel>();
		// defaultColumns is static and shared by every instance; each entry is passed through
		// CachedDelegates.Instance.Clone to build this panel's columns in default order.
		columnsCollection = new ObservableCollection<SortableColumnItem>(defaultColumns.Select(CachedDelegates.Instance.Clone));
		// ItemsSource returns itemsCollection, so this subscription has to come after the
		// collection is created on the previous line.
		ItemsSource.CollectionChanged += OnItemsCollectionChanged;
		commonSettings = new WatchlistSettingsViewModel();
		((BindableBase)CommonSettings).PropertyChanged += OnSettingsPropertyChanged;
		DisplayTitle = Strings.Watchlist;
		// The provider keeps a reference to this handler, so contracts announced after
		// construction reach the view model through EnqueueContract.
		contractFeed.NewContract += EnqueueContract;
		addInstrumentCommand = new DelegateCommand(ShowAddInstrumentDialog, CanChangeInstrument);
		// Delete needs a non-empty selection. The lambda reads ReplayStateListenerBehavior when it
		// runs, and replayBehavior is assigned only at the end of the constructor, so can-execute
		// checks work only once construction has finished.
		deleteInstrumentCommand = new DelegateCommand(RemoveSelectedInstruments, () => SelectedItems != null && SelectedItems.Count > 0 && ReplayStateListenerBehavior.AllowChangeInstrument);
		openChartCommand = new DelegateCommand(OpenChart, CanOpenChart);
		openSmartDOMCommand = new DelegateCommand(OpenSmartDOM, CanOpenSmartDOM);
		openSmartTapeCommand = new DelegateCommand(OpenSmartTape, CanOpenSmartTape);
		openBidAskTapeCommand = new DelegateCommand(OpenBidAskTape, () => SelectedItem != null && ReplayStateListenerBehavior.AllowChangeInstrument);
		openAllPriceCommand = new DelegateCommand(OpenAllPrices, () => SelectedItem != null && ReplayStateListenerBehavior.AllowChangeInstrument);
		// Reordering against the same static defaults returns the columns to their initial layout;
		// HasChanged is set, but NotifyChanged is not called.
		resetColumnsCommand = new DelegateCommand(() =>
		{
			ResourceHelpers.ReorderColumns(ColumnsSource, defaultColumns);
			HasChanged = true;
		});
		// Runs SelectAll, gated by HasItems, so the command is disabled while the list is empty.
		focusRequestCommand = new DelegateCommand(SelectAll, HasItems);
		// Only the seven instrument commands go to the replay panel; the reset-columns and
		// focus-request commands stay outside replay control.
		replayBehavior = new ReplayPanelViewModel(Strings.Watchlist, this, panelViewModel, amplitudeService, messenger, new IDelegateCommand[]
		{
			AddInstrumentCommand,
			DeleteInstrumentCommand,
			OpenChartCommand,
			OpenSmartDOMCommand,
			OpenSmartTapeCommand,
			OpenBidAskTapeCommand,
			OpenAllPriceCommand
		});
	}

	public IReplayPlayer ReplayStateListenerBehavior => replayBehavior;

	public WatchlistItemViewModel SelectedItem
	{
		get
		{
			return lastSelectedItem;
		}
		set
		{
			// The context captures this view model and the new item. Its Remove2 callback is
			// passed to DevExpress SetProperty, which calls it only when the stored value actually
			// changes.
			ItemChangeContext context = new ItemChangeContext();
			context.Owner = this;
			context.Item = value;
			SetProperty(ref lastSelectedItem, context.Item, EmbeddedStringLoader.Lookup(1805382274), context.Remove2);
		}
	}

	public List<WatchlistItemViewModel> SelectedItems
	{
		get
		{
			return selectedItemList;
		}
		set
		{
			SetProperty(ref selectedItemList, value, () => SelectedItems);
		}
	}

	public string DisplayTitle
	{
		get
		{
			return displayTitleText;
		}
		set
		{
			SetProperty(ref displayTitleText, value, () => DisplayTitle);
		}
	}

	public double VerticalScrollMaximum
	{
		get
		{
			return scrollMaximum;
		}
		set
		{
			SetProperty(ref scrollMaximum, value, () => VerticalScrollMaximum);
		}
	}

	public double VerticalScrollValue
	{
		get
		{
			return scrollValue;
		}
		set
		{
			SetProperty(ref scrollValue, value, () => VerticalScrollValue);
		}
	}

	public int InstrumentsCount
	{
		get
		{
			return instrumentTotal;
		}
		set
		{
			SetProperty(ref instrumentTotal, value, () => InstrumentsCount);
		}
	}

	public int MaximumInstrumentCount => instrumentLimit;

	public WatchlistSettingsViewModel CommonSettings => commonSettings;

	public DXObservableCollection<WatchlistItemViewModel> ItemsSource => itemsCollection;

	public ObservableCollection<SortableColumnItem> ColumnsSource => columnsCollection;

	public bool HasChanged
	{
		get
		{
			return hasChangedFlag;
		}
		set
		{
			hasChangedFlag = value;
		}
	}

	public bool IsFocused
	{
		get
		{
			return isFocusedState;
		}
		set
		{
			// MarkChanged runs only when the focus value really changes, after the property change
			// has been raised.
			SetProperty(ref isFocusedState, value, () => IsFocused, MarkChanged);
		}
	}

	/// <summary>
	/// CanvasWidth and CanvasHeight are plain stores that raise no property change, so bindings do
	/// not update when they are set.
	/// </summary>
	public int CanvasWidth
	{
		get
		{
			return canvasWidthValue;
		}
		set
		{
			canvasWidthValue = value;
		}
	}

	public int CanvasHeight
	{
		get
		{
			return canvasHeightValue;
		}
		set
		{
			canvasHeightValue = value;
		}
	}

	public PanelViewModel PanelViewModel => panelModel;

	/// <summary>
	/// Nine columns whose VisibleIndex runs from 0 to 8 in array order; Exchange keeps its slot at
	/// index 2 but starts hidden.
	/// </summary>
	private static readonly SortableColumnItem[] defaultColumns = new SortableColumnItem[]
	{
		new SortableColumnItem(InstrumentColumn.Code)
		{
			VisibleIndex = 0
		},
		new SortableColumnItem(InstrumentColumn.Name)
		{
			VisibleIndex = 1
		},
		new SortableColumnItem(InstrumentColumn.Exchange)
		{
			VisibleIndex = 2,
			Visible = false
		},
		new SortableColumnItem(InstrumentColumn.LastPrice)
		{
			VisibleIndex = 3
		},
		new SortableColumnItem(InstrumentColumn.LastPriceVolume)
		{
			VisibleIndex = 4
		},
		new SortableColumnItem(InstrumentColumn.BestBidVolume)
		{
			VisibleIndex = 5
		},
		new SortableColumnItem(InstrumentColumn.BestBid)
		{
			VisibleIndex = 6
		},
		new SortableColumnItem(InstrumentColumn.BestAsk)
		{
			VisibleIndex = 7
		},
		new SortableColumnItem(InstrumentColumn.BestAskVolume)
		{
			VisibleIndex = 8
		}
	};

	/// <summary>
	/// Lock-free subscribe: it builds the combined delegate from the value it read, then swaps it
	/// in only if the field still holds that value. For example, if another thread adds B after
	/// this call reads A, the swap fails, the loop rereads A+B and retries, so neither subscription
	/// is lost.
	/// </summary>
	public void AddChangedListener(Action handler)
	{
		Action current = changedCallback;
		Action expected;
		do
		{
			expected = current;
			Action updated = (Action)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref changedCallback, updated, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Mirrors AddChangedListener with Delegate.Remove; removing a handler that is not subscribed
	/// leaves the delegate unchanged.
	/// </summary>
	public void RemoveChangedListener(Action handler)
	{
		Action current = changedCallback;
		Action expected;
		do
		{
			expected = current;
			Action updated = (Action)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref changedCallback, updated, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Deselects each item before emptying the list so no row keeps IsSelected set. HasChanged is
	/// always set, while listeners are told only when notify is true.
	/// </summary>
	public void ClearSelection(bool notify)
	{
		foreach (WatchlistItemViewModel selectedItem in SelectedItems)
		{
			selectedItem.IsSelected = false;
		}
		SelectedItems.Clear();
		HasChanged = true;
		if (notify)
		{
			NotifyChanged();
		}
	}

	public void SelectItem(WatchlistItemViewModel item, bool supressHasChanged, bool clearOldSelection)
	{
		if (item == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255342));
		}
		// The visible-item snapshot is taken on every call and given to the helper, which works
		// from that list rather than from ItemsSource.
		IList<WatchlistItemViewModel> visibleItems = GetVisibleItems();
		SelectItem(visibleItems, item, supressHasChanged, clearOldSelection);
	}

	/// <summary>
	/// GetAdjacentItem resolves the row at visibleIndex from the snapshot. When it yields null, the
	/// selection is left untouched and the current SelectedItem is returned; otherwise the old
	/// selection is always cleared.
	/// </summary>
	public WatchlistItemViewModel SelectByKey(int visibleIndex, bool supressHasChanged)
	{
		IList<WatchlistItemViewModel> visibleItems = GetVisibleItems();
		WatchlistItemViewModel instrumentViewModel = GetAdjacentItem(visibleItems, visibleIndex);
		if (instrumentViewModel == null)
		{
			return SelectedItem;
		}
		SelectItem(visibleItems, instrumentViewModel, supressHasChanged, true);
		return instrumentViewModel;
	}

	/// <summary>
	/// Only newItem is checked for null; oldItem is passed to SelectRange unchecked, and
	/// SelectRange decides how a null anchor is handled.
	/// </summary>
	public void ReplaceItem(WatchlistItemViewModel oldItem, WatchlistItemViewModel newItem, bool supressHasChanged)
	{
		if (newItem == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805255349));
		}
		IList<WatchlistItemViewModel> visibleItems = GetVisibleItems();
		SelectRange(visibleItems, oldItem, newItem, supressHasChanged);
	}

	/// <summary>
	/// Like SelectByKey, but it extends a range from oldItem instead of replacing the selection; an
	/// unresolved index returns the current SelectedItem.
	/// </summary>
	public WatchlistItemViewModel ReplaceByKey(WatchlistItemViewModel oldItem, int visibleIndex, bool supressHasChanged)
	{
		IList<WatchlistItemViewModel> visibleItems = GetVisibleItems();
		WatchlistItemViewModel instrumentViewModel = GetAdjacentItem(visibleItems, visibleIndex);
		if (instrumentViewModel == null)
		{
			return SelectedItem;
		}
		SelectRange(visibleItems, oldItem, instrumentViewModel, supressHasChanged);
		return instrumentViewModel;
	}

	/// <summary>
	/// On an empty visible list FirstOrDefault yields null, so nothing is selected and the current
	/// SelectedItem, possibly null, is returned.
	/// </summary>
	public WatchlistItemViewModel SelectFirstItem(bool supressHasChanged)
	{
		IList<WatchlistItemViewModel> visibleItems = GetVisibleItems();
		WatchlistItemViewModel instrumentViewModel = visibleItems.FirstOrDefault();
		if (instrumentViewModel == null)
		{
			return SelectedItem;
		}
		SelectItem(visibleItems, instrumentViewModel, supressHasChanged, true);
		return instrumentViewModel;
	}
}
