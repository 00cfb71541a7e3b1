/*
 * Backs a dialog for choosing one contract, or several in multi-select mode, from a tree of
 * instrument groups, instruments and contracts supplied by the security provider. It also
 * maintains a reorderable favorites list. Reload builds the tree and the favorites list in their
 * saved order, then listens for groups, instruments and contracts that the provider reports later.
 * Those items are queued, and each arrival restarts a one-second timer. Search text is matched
 * against the roots on a worker thread, and the filtered copy is shown instead of the full tree.
 * OK is refused while a replay is running or while the auth client is offline.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;

using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Instruments;
using BRARIVIA.Platform.ViewModels.ReplayPlayer;

using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Settings;

using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Size = System.Windows.Size;

// ReSharper disable ClassTooLong

internal sealed partial class InstrumentSelectionViewModel : ViewModelBase, IEventSubscriber, IWithDefaultDialogSize
{
    #region Fields

    private readonly ISecurityProvider _contractManager;
    private readonly SettingsGroup _settings;

    /// <summary>
    /// These three queues buffer groups, instruments and contracts reported by provider events.
    /// Each enqueue is followed by a timer reset, so bursts of arrivals are handled together once
    /// the timer fires.
    /// </summary>
    private readonly ConcurrentQueue<InstrumentGroup> _groupsPool = new ConcurrentQueue<InstrumentGroup>();
    private readonly ConcurrentQueue<Instrument> _instruments = new ConcurrentQueue<Instrument>();
    private readonly ConcurrentQueue<Contract> _contracts = new ConcurrentQueue<Contract>();

    /// <summary>
    /// Restarted by HandleNewInstrument on every queued arrival. Its Activated event is wired to
    /// ResetTimerActivated.
    /// </summary>
    private readonly ResettableTimer _resetTimer;

    private string _searchContractText;
    private DXObservableCollection<InstrumentGroupItem> _childsSource;
    private ObservableCollection<InstrumentGroupItem> _filteredChildsSource;
    private DXObservableCollection<IInstrumentItem> _favoriteContractsSource;
    private FilterNode _selectedInstrument;
    private Contract _selectedContract;
    private bool _multiSelect;
    private string _favoriteGridSettings;
    private bool? _checkAllFavorites;
    private readonly Size _defaultDialogSize = new Size(500, 600);
    /// <summary>
    /// Belongs to the search currently in flight. Each new search text cancels it and replaces it,
    /// and the finally block of SearchContractTextChanged clears it only if it is still the same
    /// instance.
    /// </summary>
    private CancellationTokenSource _searchCancellationTokenSource;
    private bool _allowChangeInstrument;

    #endregion

    #region .ctor

    public InstrumentSelectionViewModel(ISecurityProvider contractManager, SettingsGroup settings,
                                        WorkspaceSession replayPlayer)
    {
        if (contractManager == null)
            throw new ArgumentNullException(nameof(contractManager));
        if (settings == null)
            throw new ArgumentNullException(nameof(settings));
        if (replayPlayer == null)
            throw new ArgumentNullException(nameof(replayPlayer));

        _contractManager = contractManager;
        _settings = settings;
        // The dialog watches replay state for its whole lifetime, so AllowChangeInstrument follows
        // the player after construction too.
        replayPlayer.PropertyChanged += ReplayPlayer_PropertyChanged;

        ChildsSource = new DXObservableCollection<InstrumentGroupItem>();
        FavoriteContractsSource = new DXObservableCollection<IInstrumentItem>();
        // Before Reload, the filtered view is the same instance as the full tree, so an empty
        // search shows everything.
        FilteredChildsSource = ChildsSource;

        SelectInstrumentCommand = new DelegateCommand<FilterNode>(SelectInstrument);
        DroppedFavoriteInstrumentCommand = new DelegateCommand(OnDroppedFavoriteInstrument);

        ExpandCommand = new DelegateCommand(Expand, CanExpand);
        ExpandAllCommand = new DelegateCommand(ExpandAll);
        CollapseCommand = new DelegateCommand(Collapse, CanCollapse);
        CollapseAllCommand = new DelegateCommand(CollapseAll);
        AddFavoriteCommand = new DelegateCommand<IEnumerable>(AddFavorite, CanAddFavorite);
        DeleteFavoriteCommand = new DelegateCommand<IEnumerable>(DeleteFavorite, CanDeleteFavorite);
        ResetFavoritesCommand = new DelegateCommand(ResetFavorites, CanResetFavorites);
        DoubleClickContractCommand = new DelegateCommand<IInstrumentItem>(OnDoubleClickContract, CanDoubleClickContract);

        OkCommand = new DelegateCommand<CancelEventArgs>(OnOk, CanOk);

        ClosingCommand = new DelegateCommand(OnClosing);

        // A one-second period means a steady stream of provider events keeps postponing the
        // activation until arrivals pause.
        _resetTimer = new ResettableTimer()
        {
            Period = TimeSpan.FromSeconds(1)
        };

        _resetTimer.Activated += ResetTimerActivated;

        // Replay state is read here once. After that, ReplayPlayer_PropertyChanged keeps
        // AllowChangeInstrument current.
        AllowChangeInstrument = ReplayExtensions.IsStopped(replayPlayer.ReplayState);
    }

    #endregion

    #region Properties

    #region DefaultDialogSize

    public Size DefaultDialogSize => _defaultDialogSize;

    #endregion

    #region SearchText

    public string SearchContractText
    {
        get => _searchContractText;
        set => SetProperty(ref _searchContractText, value, nameof(SearchContractText),
                           () => SearchContractTextChanged(value));
    }

    #endregion

    #region ContractsSource

    public DXObservableCollection<InstrumentGroupItem> ChildsSource
    {
        get => _childsSource;
        set => SetProperty(ref _childsSource, value, nameof(ChildsSource));
    }

    #endregion

    #region ContractsFilterableSource

    public ObservableCollection<InstrumentGroupItem> FilteredChildsSource
    {
        get => _filteredChildsSource;
        set => SetProperty(ref _filteredChildsSource, value, nameof(FilteredChildsSource));
    }

    #endregion

    #region FavoriteContractsSource

    public DXObservableCollection<IInstrumentItem> FavoriteContractsSource
    {
        get => _favoriteContractsSource;
        set
        {
            var oldValue = _favoriteContractsSource;
            // The old collection is captured before SetProperty overwrites the field, so the
            // callback can move event subscriptions from the old collection to the new one.
            SetProperty(ref _favoriteContractsSource, value, nameof(FavoriteContractsSource),
                        () => FavoriteContractsSourceChanged(oldValue, value));
        }
    }
    #endregion

    #region FavoriteGridSettings

    public string FavoriteGridSettings
    {
        get => _favoriteGridSettings;
        set => SetProperty(ref _favoriteGridSettings, value, nameof(FavoriteGridSettings));
    }

    #endregion

    #region SelectedInstrument

    public FilterNode SelectedInstrument
    {
        get => _selectedInstrument;
        set => SetProperty(ref _selectedInstrument, value, nameof(SelectedInstrument),
                           SetSelectedInstrument);
    }
    #endregion

    #region SelectedContract

    public Contract SelectedContract
    {
        get => _selectedContract;
        set => SetProperty(ref _selectedContract, value, nameof(SelectedContract));
    }

    #endregion

    #region MultiSelect

    public bool MultiSelect
    {
        get => _multiSelect;
        set => SetProperty(ref _multiSelect, value, nameof(MultiSelect));
    }

    #endregion

    #region CheckAllFavorites

    public bool? CheckAllFavorites
    {
        get => _checkAllFavorites;
        // Setting this pushes a true or false value down to every favorite's IsChecked. It is also
        // recomputed whenever any favorite's check state changes.
        set => SetProperty(ref _checkAllFavorites, value, nameof(CheckAllFavorites),
                           () => FavoritesCheckStateChanged(_checkAllFavorites));
    }

    #endregion

    #region AllowChangeInstrument

    public bool AllowChangeInstrument
    {
        get => _allowChangeInstrument;
        set => SetValue(ref _allowChangeInstrument, value, nameof(AllowChangeInstrument));
    }

    #endregion

    #endregion

    /// <summary>
    /// Rebuilds the tree from the provider's current groups, instruments and contracts. Favorites
    /// are keyed by contract identifier, and the SortedList keyed by saved order lets matching
    /// items enter FavoriteContractsSource in that order.
    /// </summary>
    public void Reload()
    {
        FavoriteGridSettings = LoadSettings().FavoritesGridSettings;
        var favorites = _contractManager.GetFavoriteContracts()
            .ToDictionary(i => InstrumentExtensions2.GetContractIdentifier(i), i => i);
        var favoriteSource = new SortedList<int, IInstrumentItem>();
        var instruments = CreateInstrumentsHierarchy(favorites, favoriteSource);
        ChildsSource = new DXObservableCollection<InstrumentGroupItem>(instruments);
        // The filtered view starts as a separate collection holding the same root nodes. Each root
        // has its search state cleared and is expanded.
        FilteredChildsSource = new ObservableCollection<InstrumentGroupItem>(ChildsSource.Select(i =>
        {
            TreeSearchExtensions.ClearSearchState(i);
            i.IsExpanded = true;
            return i;
        }));
        FavoriteContractsSource.AddRange(favoriteSource.Values);
        _contractManager.NewInstrumentGroup += OnNewInstrumentGroup;
        _contractManager.NewInstrument += OnNewInstrument;
        // New contracts go through the same queue-and-timer path as groups and instruments. This
        // handler is a lambda, so it cannot be unsubscribed later.
        _contractManager.NewContract += group =>
                                        {
                                            _contracts.Enqueue(group);
                                            HandleNewInstrument();
                                        };
    }

    /// <summary>
    /// Appends the item with order equal to the current count, renumbers all entries from zero,
    /// persists the list and adds the item to the grid. For example, with 3 stored favorites the
    /// new one gets order 3.
    /// </summary>
    public void Subscribe(IInstrumentItem viewModel)
    {
        List<FavoriteContract> favoriteContracts = _contractManager.GetFavoriteContracts().ToList();
        favoriteContracts.Add(CreateFavoriteContract(viewModel, favoriteContracts.Count));
        UpdateFavoriteOrders(favoriteContracts);
        _contractManager.SetFavoriteContracts(favoriteContracts);
        FavoriteContractsSource.Add(viewModel);
    }

    /// <summary>
    /// Every stored entry whose identifier matches this item's contract is removed. The rest are
    /// renumbered 0..n-1 so the saved orders stay contiguous, and the list is persisted.
    /// </summary>
    public void Unsubscribe(IInstrumentItem viewModel)
    {
        var favoriteContracts = _contractManager.GetFavoriteContracts().ToList();
        favoriteContracts.RemoveAll(i => InstrumentExtensions2.GetContractIdentifier(i) == viewModel.Contract.Identifier);
        UpdateFavoriteOrders(favoriteContracts);
        _contractManager.SetFavoriteContracts(favoriteContracts);
        FavoriteContractsSource.Remove(viewModel);
    }

    /// <summary>
    /// Yields SelectedContract, even when it is null, in single-select mode. In multi-select mode
    /// it yields the Contract of every checked descendant of every root. It is lazy, so it reflects
    /// the check state at enumeration time.
    /// </summary>
    public IEnumerable<Contract> EnumerateSelectedContracts()
    {
        if (!MultiSelect)
        {
            yield return SelectedContract;
            yield break;
        }

        var checkedItems = ChildsSource
            .SelectMany(i => TreeSearchExtensions.GetDescendants(i))
            .Where(i => i.IsChecked == true);

        foreach (var item in checkedItems)
            yield return item.Contract;
    }

    public void ClearSelection()
    {
        SelectedContract = null;
        // Clearing SelectedInstrument runs SetSelectedInstrument, which also sets SelectedContract
        // to null. The loop then unchecks every node under every root.
        SelectedInstrument = null;

        foreach (var item in ChildsSource.SelectMany(i => TreeSearchExtensions.GetDescendants(i)))
            item.IsChecked = false;
    }

    #region Commands

    #region Expand

    public ICommand ExpandCommand { get; }

    /// <summary>
    /// Expanding and collapsing are offered only for container nodes. Leaf items implement
    /// IInstrumentItem and are excluded.
    /// </summary>
    private bool CanExpand() => SelectedInstrument != null && SelectedInstrument is not IInstrumentItem;

    private void Expand() => SelectedInstrument.IsExpanded = true;

    #endregion

    #region ExpandAll

    public ICommand ExpandAllCommand { get; }

    private void ExpandAll()
    {
        foreach (var source in ChildsSource)
            TreeSearchExtensions.ExpandAll(source);
    }

    #endregion

    #region Collapse

    public ICommand CollapseCommand { get; }
    private bool CanCollapse() => SelectedInstrument != null && SelectedInstrument is not IInstrumentItem;

    /// <summary>
    /// Unlike Expand, which opens only the selected node, this collapses the whole subtree under
    /// the selection.
    /// </summary>
    private void Collapse() => TreeSearchExtensions.CollapseAll(SelectedInstrument);

    #endregion

    #region CollapseAll

    public ICommand CollapseAllCommand { get; }

    private void CollapseAll()
    {
        foreach (var source in ChildsSource)
            TreeSearchExtensions.CollapseAll(source);
    }
    #endregion

    #region AddFavorite

    public ICommand AddFavoriteCommand { get; }

    /// <summary>
    /// Enabled when at least one item in the passed selection is an IInstrumentItem that is not yet
    /// a favorite. Other objects in the list are ignored.
    /// </summary>
    private bool CanAddFavorite(IEnumerable list) => GetContractsSelectorItems(list, item => !item.IsFavorite).Any();

    private void AddFavorite(IEnumerable list)
    {
        foreach (var contract in GetContractsSelectorItems(list, item => !item.IsFavorite))
        {
            contract.IsFavorite = true;
            Subscribe(contract);
        }
    }

    #endregion

    #region DeleteFavorite

    public ICommand DeleteFavoriteCommand { get; }
    private bool CanDeleteFavorite(IEnumerable list) => GetContractsSelectorItems(list, item => item.IsFavorite).Any();

    private void DeleteFavorite(IEnumerable list)
    {
        // The selection is snapshotted because Unsubscribe removes items from
        // FavoriteContractsSource while the loop runs, and the passed list may be drawn from that
        // collection.
        foreach (var contract in GetContractsSelectorItems(list, item => item.IsFavorite).ToArray())
        {
            contract.IsFavorite = false;
            Unsubscribe(contract);
        }
    }

    #endregion

    #region ResetFavorites

    public ICommand ResetFavoritesCommand { get; }

    private bool CanResetFavorites() => FavoriteContractsSource != null && FavoriteContractsSource.Any();

    private void ResetFavorites()
    {
        // Each item is unsubscribed separately, so the stored list is rewritten once per favorite.
        // The snapshot keeps removal from disturbing the loop.
        foreach (var contract in FavoriteContractsSource.ToArray())
        {
            contract.IsFavorite = false;
            Unsubscribe(contract);
        }
    }

    #endregion

    #region DoubleClickContract

    public ICommand DoubleClickContractCommand { get; }
    private bool CanDoubleClickContract(IInstrumentItem contract) => contract != null;

    /// <summary>
    /// Selects and checks the clicked item, then closes the current dialog through its OK command.
    /// If there is no dialog service or no OK command, only the selection changes. Closing through
    /// OK still passes through OnOk, which can cancel it.
    /// </summary>
    private void OnDoubleClickContract(IInstrumentItem contract)
    {
        SelectedContract = contract.Contract;
        contract.IsChecked = true;
        var dialogService = GetService<ICurrentDialogService>();
        var okCommand = dialogService?.UICommands?.FirstOrDefault(uiCommand => uiCommand.Id is MessageBoxResult.OK);
        if (okCommand != null)
            dialogService.Close(okCommand);
    }
    #endregion

    #region CloseDialog

    public IDelegateCommand OkCommand { get; }

    /// <summary>
    /// If changes are allowed and the dialog is multi-select, at least one checked node anywhere in
    /// the tree is required. In every other case, including a running replay, OK depends on
    /// SelectedContract being non-null.
    /// </summary>
    private bool CanOk(CancelEventArgs args) => (AllowChangeInstrument && MultiSelect
                                                     ? ChildsSource.SelectMany(i => TreeSearchExtensions.GetDescendants(i)).Any(x => x.IsChecked == true)
                                                     : SelectedContract != null);

    /// <summary>
    /// Cancelling the event keeps the dialog open. That happens silently while a replay is running,
    /// and with a message box when the auth client reports offline.
    /// </summary>
    private void OnOk(CancelEventArgs args)
    {
        if (!AllowChangeInstrument)
        {
            args.Cancel = true;

            return;
        }
        if (!AccountInfoExtensions.IsOnline(this.Resolve<IAuthClient>()))
        {
            DialogExtensions3.ShowConfiguredMessageBox(this, Strings.ServerisunvailablePleasetrylater, Strings.Serverisunvailable,
                MessageBoxButton.OK, MessageBoxImage.Exclamation, nameof(Strings.Serverisunvailable));
            args.Cancel = true;
        }
    }
    #endregion

    #region SelectInstrument

    public ICommand SelectInstrumentCommand { get; }

    private void SelectInstrument(FilterNode source)
    {
        SelectedInstrument = source;
    }

    #endregion

    #region DroppedFavoriteInstrument

    public IDelegateCommand DroppedFavoriteInstrumentCommand { get; }

    /// <summary>
    /// Runs after a drag reorder of the favorites grid. Each favorite's order is rewritten to its
    /// current index, and the whole list is persisted.
    /// </summary>
    private void OnDroppedFavoriteInstrument()
    {
        FavoriteContract[] favoriteContracts = FavoriteContractsSource.Select((viewModel, order) => CreateFavoriteContract(viewModel, order)).ToArray();
        _contractManager.SetFavoriteContracts(favoriteContracts);
    }

    /// <summary>
    /// A null list yields an empty sequence, so the can-execute checks return false instead of
    /// throwing.
    /// </summary>
    private static IEnumerable<IInstrumentItem> GetContractsSelectorItems(IEnumerable list, Func<IInstrumentItem, bool> predicate)
    {
        if (list == null)
            return Enumerable.Empty<IInstrumentItem>();

        return list.OfType<IInstrumentItem>().Where(predicate);
    }

    #endregion

    #region ClosingCommand

    public ICommand ClosingCommand { get; }

    /// <summary>
    /// Saves the favorites grid layout first. It then resets the search and the tree for the next
    /// time the dialog opens.
    /// </summary>
    private void OnClosing()
    {
        InstrumentsSettings settings = LoadSettings();
        settings.FavoritesGridSettings = GetService<ILayoutSerializationService>().Serialize();
        _settings.Save(SettingsName, settings);

        Contract contract = SelectedContract;

        // Clearing the text starts SearchContractTextChanged, which takes the empty-text branch
        // and restores the unfiltered roots.
        SearchContractText = null;
        foreach (var groupViewModel in ChildsSource)
        {
            TreeSearchExtensions.CollapseAll(groupViewModel);
            groupViewModel.IsExpanded = true;
        }

        // Puts back the contract captured before the search and tree reset, so callers reading
        // SelectedContract after closing still see the user's choice.
        SelectedContract = contract;
    }
    #endregion

    #endregion

    #region Private methods

    private void ReplayPlayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var player = (WorkspaceSession)sender;
        if (e.PropertyName == nameof(WorkspaceSession.ReplayState))
            OnReplayStateChanged(player.ReplayState);
    }

    private void OnReplayStateChanged(ReplayPlayerStates state)
    {
        AllowChangeInstrument = ReplayExtensions.IsStopped(state);
        // OkCommand's availability depends on AllowChangeInstrument, so the command must be told
        // to requery when the replay state changes.
        OkCommand.RaiseCanExecuteChanged();
    }

    private InstrumentsSettings LoadSettings() => _settings.Load<InstrumentsSettings>(SettingsName, null, null);

    #region .ctor helpers

    #region CreateInstrumentsHierarchy

    /// <summary>
    /// Builds a node for every provider group from maps of instruments by group and contracts by
    /// instrument. It then links each group under the node whose Id equals its ParentGroupId. A
    /// null ParentGroupId is looked up as the default int value.
    /// </summary>
    private IEnumerable<InstrumentGroupItem> CreateInstrumentsHierarchy(IDictionary<ContractIdentifier, FavoriteContract> favorites,
                                                                        SortedList<int, IInstrumentItem> favoriteSource)
    {
        var contractsMap = _contractManager.Contracts.GroupBy(i => i.Instrument)
            .ToDictionary(i => i.Key, i => i.ToArray());
        var instrumentsGroupMap = _contractManager.Instruments.GroupBy(i => i.Group)
            .ToDictionary(i => i.Key, i => i.ToArray());
        var groupsMap = _contractManager.InstrumentGroups
            .Select(i => CreateNode(i, instrumentsGroupMap, contractsMap, favorites, favoriteSource))
            .ToDictionary(i => i.Model.Id, i => i);
        // Groups are sorted by their own comparison and bucketed by parent id, so children are
        // added to each parent in sorted order.
        var instruments = groupsMap.Values
            .OrderBy(i => i)
            .GroupBy(i => i.Model.ParentGroupId);

        var collection = new List<InstrumentGroupItem>();
        foreach (var items in instruments)
        {
            var parentId = items.Key;
            var children = items.OrderBy(i => i);
            // A group whose parent id matches no built node becomes a root. For example, a group
            // with ParentGroupId 7 and no group 7 ends up in the returned collection.
            if (groupsMap.TryGetValue(parentId.GetValueOrDefault(), out var parent) && parent != null)
            {
                foreach (var child in children)
                {
                    child.Parent = parent;
                    parent.ChildsSource.Add(child);
                }
                continue;
            }

            collection.AddRange(children);
        }

        // This is an iterator, so the whole build runs only when the caller enumerates it. In
        // Reload, that happens in the DXObservableCollection constructor.
        foreach (var group in collection)
            yield return group;
    }

    private InstrumentGroupItem CreateNode(InstrumentGroup group) => new InstrumentGroupItem(group, this);

    /// <summary>
    /// Unknown, futures and option instruments become container nodes that hold contract children.
    /// The other listed types become InstrumentViewModel leaves that carry a single contract. A
    /// type not listed throws.
    /// </summary>
    private InstrumentNode CreateNode(Instrument instrument, InstrumentGroupItem group)
    {
        switch (instrument.Type)
        {
            case InstrumentTypes.Unknown:
            case InstrumentTypes.Futures:
            case InstrumentTypes.Option:
                return new InstrumentNode(instrument, group);
            case InstrumentTypes.Stocks:
            case InstrumentTypes.Forex:
            case InstrumentTypes.Crypto:
            case InstrumentTypes.Indexes:
            case InstrumentTypes.CFD:
            case InstrumentTypes.Bonds:
            case InstrumentTypes.Etf:
            case InstrumentTypes.Spread:
            case InstrumentTypes.Fund:
                return new InstrumentViewModel(instrument, group);
        }

        throw new ArgumentOutOfRangeException(nameof(instrument), instrument.Type, null);
    }

    #endregion

    /// <summary>
    /// Reads Count once, so items enqueued while draining wait for a later pass. Each dequeue is
    /// retried up to ten times before the loop moves on.
    /// </summary>
    private IEnumerable<T> DrainQueue<T>(ConcurrentQueue<T> queue)
    {
        var count = queue.Count;
        for (var i = 0; i < count; i++)
        {
            T item;
            var attempt = 0;
            while (!queue.TryDequeue(out item) && attempt < 10)
                attempt++;

            yield return item;
        }
    }

    private void OnNewInstrumentGroup(InstrumentGroup group)
    {
        _groupsPool.Enqueue(group);
        HandleNewInstrument();
    }

    private void OnNewInstrument(Instrument instrument)
    {
        _instruments.Enqueue(instrument);
        HandleNewInstrument();
    }

    private void HandleNewInstrument() => _resetTimer.Reset();

    /// <summary>
    /// When BinarySearch finds an equal item, the new one is inserted at that position. When it
    /// does not find one, the item is appended at the end.
    /// </summary>
    private void InsertSorted<T>(DXObservableCollection<T> collection, T item)
    {
        int index = collection.BinarySearch(item);
        if (index > -1)
        {
            collection.Insert(index, item);
            return;
        }

        collection.Add(item);
    }

    /// <summary>
    /// A group whose parent group is already mapped is inserted into that parent's children and
    /// linked back to it. Every other group is inserted among the roots.
    /// </summary>
    private void InsertGroups(IEnumerable<InstrumentGroupItem> groups, IDictionary<InstrumentGroup, InstrumentGroupItem> groupsMap)
    {
        foreach (var group in groups)
        {
            if (group.Model?.ParentGroup != null && groupsMap.TryGetValue(group.Model.ParentGroup, out var parent))
            {
                group.Parent = parent;
                InsertSorted<FilterNode>(parent.ChildsSource, group);
                continue;
            }

            InsertSorted(ChildsSource, group);
        }
    }

    /// <summary>
    /// Instruments whose group has no mapped node are skipped.
    /// </summary>
    private void InsertInstruments(IEnumerable<InstrumentNode> instruments, IDictionary<InstrumentGroup, InstrumentGroupItem> groupsMap)
    {
        foreach (var instrument in instruments)
        {
            if (!groupsMap.TryGetValue(instrument.Model.Group, out var group))
                continue;

            InsertSorted<FilterNode>(group.ChildsSource, instrument);
        }
    }

    /// <summary>
    /// A contract whose instrument maps to an InstrumentViewModel becomes that leaf's single
    /// contract. A contract whose instrument maps to a plain InstrumentNode gets its own
    /// ContractInstrument child. Contracts with no mapped instrument are dropped.
    /// </summary>
    private void InsertContracts(IEnumerable<Contract> contracts, IDictionary<Instrument, InstrumentNode> instrumentsMap,
                                 IDictionary<ContractIdentifier, FavoriteContract> favorites,
                                 SortedList<int, IInstrumentItem> favoriteSource)
    {
        foreach (var contract in contracts)
        {
            instrumentsMap.TryGetValue(contract.Instrument, out var instrumentNode);

            // InstrumentViewModel is a kind of InstrumentNode, so it is tested before the generic
            // node path. Otherwise it would receive a child node instead of the contract itself.
            if (instrumentNode is InstrumentViewModel instrumentViewModel)
            {
                instrumentViewModel.Contract = contract;
                HandleFavorite(instrumentViewModel, favorites, favoriteSource);
                continue;
            }

            if (instrumentNode == null)
                continue;

            var contractNode = new ContractInstrument(contract, instrumentNode);
            InsertSorted<FilterNode>(instrumentNode.ChildsSource, contractNode);
            HandleFavorite(contractNode, favorites, favoriteSource);
        }
    }

    #region Favorites

    /// <summary>
    /// Only items whose contract identifier appears in the saved favorites are marked. A saved
    /// order already taken in favoriteSource moves to one past the largest key. For example, with
    /// keys 0, 1 and 2, a colliding order 1 becomes 3.
    /// </summary>
    private void HandleFavorite(IInstrumentItem viewModel, IDictionary<ContractIdentifier, FavoriteContract> favorites,
                                SortedList<int, IInstrumentItem> favoriteSource)
    {
        if (!favorites.TryGetValue(viewModel.Contract.Identifier, out var favorite))
            return;

        if (favoriteSource.ContainsKey(favorite.Order))
            favorite.Order = favoriteSource.Keys.Max() + 1;

        favoriteSource.Add(favorite.Order, viewModel);
        viewModel.Order = favorite.Order;
        viewModel.IsFavorite = true;
    }

    /// <summary>
    /// Renumbers the entries in enumeration order starting at zero, so the stored orders match list
    /// positions after an add or a removal.
    /// </summary>
    private void UpdateFavoriteOrders(IEnumerable<FavoriteContract> favoriteContracts)
    {
        var index = 0;
        foreach (var favorite in favoriteContracts)
        {
            favorite.Order = index;
            index++;
        }
    }

    private FavoriteContract CreateFavoriteContract(IInstrumentItem viewModel, int order)
    {
        ContractIdentifier identifier = viewModel.Contract.Identifier;

        return new FavoriteContract
        {
            ContractIdentifier = identifier,
            ContractId = identifier.ObvenoId,
            Order = order
        };
    }

    /// <summary>
    /// An indeterminate value leaves every favorite as it is. Only an explicit true or false is
    /// pushed to all items.
    /// </summary>
    private void FavoritesCheckStateChanged(bool? isChecked)
    {
        if (!isChecked.HasValue)
            return;

        foreach (var favorite in FavoriteContractsSource)
            favorite.IsChecked = isChecked.Value;
    }

    /// <summary>
    /// The collection-level handler and the per-item handlers move with the collection, so replaced
    /// collections stop driving CheckAllFavorites.
    /// </summary>
    private void FavoriteContractsSourceChanged(ObservableCollection<IInstrumentItem> oldValue,
                                                ObservableCollection<IInstrumentItem> newValue)
    {
        if (oldValue != null)
        {
            oldValue.CollectionChanged -= FavoriteContractsSource_CollectionChanged;
            UnsubscribeFavorites(oldValue);
        }

        if (newValue != null)
        {
            newValue.CollectionChanged += FavoriteContractsSource_CollectionChanged;
            CheckAllFavorites = TreeSearchExtensions.CommonIsChecked(newValue);
            SubscribeFavorites(newValue);
        }
    }

    /// <summary>
    /// CheckAllFavorites is recomputed on every change. Added items gain an IsChecked listener and
    /// removed items lose it.
    /// </summary>
    private void FavoriteContractsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        var collection = (ObservableCollection<IInstrumentItem>)sender;
        CheckAllFavorites = TreeSearchExtensions.CommonIsChecked(collection);

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                SubscribeFavorites(e.NewItems.OfType<IInstrumentItem>());
                break;
            case NotifyCollectionChangedAction.Remove:
                UnsubscribeFavorites(e.OldItems.OfType<IInstrumentItem>());
                break;
        }
    }

    private void SubscribeFavorites(IEnumerable<IInstrumentItem> favorites)
    {
        foreach (var favorite in favorites)
            favorite.PropertyChanged += Favorite_PropertyChanged;
    }

    private void UnsubscribeFavorites(IEnumerable<IInstrumentItem> favorites)
    {
        foreach (var favorite in favorites)
            favorite.PropertyChanged -= Favorite_PropertyChanged;
    }

    /// <summary>
    /// Any single favorite's check change recomputes the aggregate, so the header check box shows
    /// true, false or mixed.
    /// </summary>
    private void Favorite_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IInstrumentItem.IsChecked))
            CheckAllFavorites = TreeSearchExtensions.CommonIsChecked(FavoriteContractsSource);
    }

    #endregion

    #region SelectedInstrument

    private void SetSelectedInstrument()
    {
        // Group nodes are not IInstrumentItem, so selecting a group clears SelectedContract.
        SelectedContract = (SelectedInstrument as IInstrumentItem)?.Contract;
    }

    #endregion

    #region SearchText

    /// <summary>
    /// Sets the view to null and then to a fresh collection of the same roots. This forces the
    /// bound tree to rebind after search state is cleared and every root is expanded.
    /// </summary>
    private void FilterInstruments()
    {
        FilteredChildsSource = null;
        var groups = new ObservableCollection<InstrumentGroupItem>(ChildsSource);
        foreach (var group in groups)
        {
            TreeSearchExtensions.ClearSearchState(group);
            group.IsExpanded = true;
        }

        FilteredChildsSource = groups;
    }

    /// <summary>
    /// Each call cancels the previous search and registers its own token source. Blank text
    /// restores the full tree synchronously. Other text is matched literally: the lowered text is
    /// escaped before the regex is built. While the search runs, the filtered view is null and a
    /// refresh indicator, if available, is shown.
    /// </summary>
    private async void SearchContractTextChanged(string text)
    {
        var refreshable = GetService<IRefreshable>();

        _searchCancellationTokenSource?.Cancel();
        var cancellationTokenSource = new CancellationTokenSource();
        _searchCancellationTokenSource = cancellationTokenSource;

        try
        {
            refreshable?.Show();

            if (text.IsNullOrWhiteSpace())
            {
                FilterInstruments();
                return;
            }

            FilteredChildsSource = null;
            var searchText = text.ToLower();
            var pattern = Regex.Escape(searchText);

            var regex = new Regex(pattern,
                                  RegexOptions.IgnoreCase | RegexOptions.CultureInvariant |
                                  RegexOptions.Compiled);

            // The token only stops the task from starting. Once FilterResult has begun it runs to
            // completion, and a cancelled search drops its result when it resumes.
            ObservableCollection<InstrumentGroupItem> instruments =
                await Task.Run(() => FilterResult(regex, searchText), cancellationTokenSource.Token);

            // A newer search has cancelled this one, so its result is discarded and the newer
            // search sets the view.
            if (cancellationTokenSource.IsCancellationRequested)
                return;

            FilteredChildsSource = instruments;
        }
        catch (TaskCanceledException)
        {
        }
        catch (Exception ex)
        {
            this.LogError(Strings.ExceptionOccureFailedtofilterinstrumentsList, ex, true);
        }
        finally
        {
            // The finally block disposes this search's source and clears the field only if a
            // newer search has not already replaced it.
            if (_searchCancellationTokenSource == cancellationTokenSource)
                _searchCancellationTokenSource = null;
            cancellationTokenSource.Dispose();

            refreshable?.Reload();
            refreshable?.Hide();
        }
    }

    private ObservableCollection<InstrumentGroupItem> FilterResult(Regex regex, string searchText)
    {
        Func<InstrumentGroupItem, bool> filter = d => Filter(regex, searchText, d);
        // Runs on a worker thread and reads ChildsSource as it is at that moment. Roots that match
        // are ordered by SearchMetric, lowest first.
        return new ObservableCollection<InstrumentGroupItem>(ChildsSource.Where(filter).OrderBy(i => i.SearchMetric));
    }

    private bool Filter(Regex pattern, string searchText, InstrumentGroupItem viewModel)
    {
        return viewModel.MatchesSearch(pattern, searchText);
    }

    #endregion

    #endregion

    #endregion

    #region Methods

    #region protected methods

    protected override void OnParameterChanged(object parameter)
    {
        base.OnParameterChanged(parameter);
        SelectionOptions viewModelSettings = parameter as SelectionOptions;
        // Any parameter that is not a SelectionOptions, including null, leaves the dialog in
        // single-select mode.
        MultiSelect = viewModelSettings?.MultiSelect ?? false;
    }

    #endregion

    #endregion
}
