/*
 * Builds and drives a searchable, grouped list of connector choices for a dialog. InitializeAsync
 * gathers items on a worker thread from the CQG demo provider, emulation server descriptions and
 * connector templates. It groups them by category into FilterableTreeNode roots in a fixed group
 * order. ItemsSource keeps the full set, and FilterItemsSource holds the copy that search narrows.
 * A string parameter preselects a child by name, and NextCommand runs the selected action item
 * after an analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.SystemStatistics.Amplitude;
using Utils.Common;

internal sealed class ConnectorSelectionViewModel : ViewModelBase, IWithDefaultDialogSize, ISupportInitializeAsync
{
    private readonly IRecommendedTemplateSource _templateSource;
    private readonly IItemCollectionHandler _itemCollectionHandler;
    private readonly IServerDescriptionProvider _serverDescriptionProvider;
    private readonly ICqgDemoProvider _cqgDemoProvider;
    private readonly IConnectorSettingsCollection _connectorSettings;
    private readonly IAccountInfoProvider _accountInfoProvider;
    private readonly IAmplitudeService _amplitudeService;
    private string _searchText;
    private object _selectedItem;
    /// <summary>
    /// Starts as an empty array, so search and parameter lookups before InitializeAsync see no
    /// items instead of null.
    /// </summary>
    private IEnumerable<FilterableTreeNode> _itemsSource = Array.Empty<FilterableTreeNode>();
    /// <summary>
    /// Stays null until InitializeAsync or the first search text change assigns it.
    /// </summary>
    private DXObservableCollection<FilterableTreeNode> _filterItemsSource;
    private readonly Size _defaultDialogSize = new(400, 450);
    private readonly ResizeMode _resizeMode = ResizeMode.CanResize;
    private readonly ICommand _nextCommand;
    private bool _isInitialized;

    public ConnectorSelectionViewModel(IRecommendedTemplateSource templateSource, IItemCollectionHandler itemCollectionHandler, IServerDescriptionProvider serverDescriptionProvider, ICqgDemoProvider cqgDemoProvider, IConnectorSettingsCollection connectorSettings, IAccountInfoProvider accountInfoProvider, IAmplitudeService amplitudeService)
    {
        if (templateSource is null) throw new ArgumentNullException(nameof(templateSource));
        if (itemCollectionHandler is null) throw new ArgumentNullException(nameof(itemCollectionHandler));
        if (serverDescriptionProvider is null) throw new ArgumentNullException(nameof(serverDescriptionProvider));
        if (cqgDemoProvider is null) throw new ArgumentNullException(nameof(cqgDemoProvider));
        if (accountInfoProvider is null) throw new ArgumentNullException(nameof(accountInfoProvider));
        if (amplitudeService is null) throw new ArgumentNullException(nameof(amplitudeService));

        _amplitudeService = amplitudeService;
        _templateSource = templateSource;
        _itemCollectionHandler = itemCollectionHandler;
        _serverDescriptionProvider = serverDescriptionProvider;
        _cqgDemoProvider = cqgDemoProvider;
        _connectorSettings = connectorSettings;
        _accountInfoProvider = accountInfoProvider;
        // The command is enabled only while SelectedItem is an ActionItemViewModel; see CanNext.
        _nextCommand = new DelegateCommand(Next, CanNext);
    }

    public object SelectedItem
    {
        get => _selectedItem;
        set => SetProperty(ref _selectedItem, value);
    }

    public IEnumerable<FilterableTreeNode> ItemsSource
    {
        get => _itemsSource;
        // Unlike FilterItemsSource, this setter raises no property change notification.
        private set => _itemsSource = value;
    }

    public DXObservableCollection<FilterableTreeNode> FilterItemsSource
    {
        get => _filterItemsSource;
        set => SetProperty(ref _filterItemsSource, value);
    }

    public Size DefaultDialogSize => _defaultDialogSize;

    public ResizeMode ResizeMode => _resizeMode;

    public string SearchText
    {
        get => _searchText;
        // OnSearchTextChanged runs only when SetProperty sees a value different from the current
        // one.
        set => SetProperty(ref _searchText, value, nameof(SearchText), OnSearchTextChanged);
    }

    protected override void OnParameterChanged(object parameter)
    {
        base.OnParameterChanged(parameter);

        // Matches against children of the group nodes, not the groups themselves. With no match,
        // or before ItemsSource is filled, SelectedItem becomes null.
        if (parameter is string parameterAsString)
        {
            SelectedItem = ItemsSource
                .SelectMany(d => d.ChildsSource)
                .FirstOrDefault(itemViewModel => itemViewModel.Name == parameterAsString);
        }
    }

    /// <summary>
    /// Yields items in a fixed order: the CQG demo item when requests are allowed, then each
    /// emulation server passing CheckServer, then the templates. A template gives one item per
    /// category, or one item with a null category if it has none.
    /// </summary>
    private IEnumerable<ActionItemViewModel> SelectDataItems()
    {
        if (_cqgDemoProvider.IsRequestAllowed)
        {
            var item = new CqgDemoMenuItem().SetParentViewModel(this);
            yield return item;
        }

        foreach (var serverDescription in _serverDescriptionProvider.ServerDescriptions.Where(CheckServer))
        {
            var item = new ObvenoSimConnectorViewModel(serverDescription, _itemCollectionHandler, _connectorSettings).SetParentViewModel(this);
            yield return item;
        }

        foreach (var descriptor in _templateSource.GetTemplates())
        {
            if (descriptor.GetCategories().Any())
            {
                foreach (var category in descriptor.GetCategories())
                {
                    yield return CreateAssetTypeItem(descriptor, category);
                }
            }
            else
            {
                yield return CreateAssetTypeItem(descriptor, null);
            }
        }
    }

    private IEnumerable<FilterableTreeNode> SelectDataItemsFinal()
    {
        // The four known group keys take weights 0 to 3, and any other key takes the next value
        // from 4 upward.
        var nextIndex = 3;

        // порядок сортировки групп
        int GetGroupWeight(IGrouping<string, ActionItemViewModel> serverAccountElementViewModel)
        {
            return serverAccountElementViewModel.Key switch
            {
                var key when key == EnumExtensions.ConvertToString(ViewServerTypes.Demo) => 0,
                var key when key == EnumExtensions.ConvertToString(ViewServerTypes.Cqg) => 1,
                var key when key == EnumExtensions.ConvertToString(ViewServerTypes.AmpFutures) => 2,
                var key when key == EmbeddedStringLoader.Lookup(1805372373) => 3,
                _ => ++nextIndex
            };
        }

        // OrderBy computes each group's key once and is stable. Groups met as [X, Demo, Y] get
        // weights 4, 0, 5 and come out as Demo, X, Y.
        var groups = SelectDataItems().GroupBy(server => server.Category).OrderBy(GetGroupWeight);
        foreach (var group in groups)
        {
            yield return new FilterableTreeNode(group.Key, group).SetParentViewModel(this);
        }
    }

    private FilterableTreeNode[] SelectData()
    {
        // ToArray forces the whole lazy chain, including provider and template calls, to run here,
        // and InitializeAsync runs this on a worker thread.
        var finalItems = SelectDataItemsFinal().ToArray();
        return finalItems;
    }

    private ConnectorSettingsViewModel CreateAssetTypeItem(ConnectorDescriptor descriptor, string category)
    {
        var item = new ConnectorSettingsViewModel(descriptor, category, _itemCollectionHandler, _connectorSettings);
        item.SetParentViewModel(this);
        return item;
    }

    private bool CheckServer(ServerDescription serverDescription)
    {
        if (serverDescription.Type != ServerTypes.Emulation)
            return false;

        // Only Emulation-type servers qualify, and only when the account has the feature named
        // after the server.
        return _accountInfoProvider.CheckFeature(serverDescription.Name);
    }

    private bool SearchItem(FilterableTreeNode node)
    {
        return node.ApplyNameFilter(SearchText);
    }

    private void OnSearchTextChanged()
    {
        IEnumerable<FilterableTreeNode> enumerable;

        // Blank or whitespace text restores every root through ClearFilter; otherwise only roots
        // whose name filter matches are kept. The lazy query runs when the new collection is
        // built.
        if (!SearchText.IsNullOrWhiteSpace())
        {
            enumerable = ItemsSource.Where(SearchItem);
        }
        else
        {
            enumerable = ItemsSource.Select(itemViewModel => itemViewModel.ClearFilter());
        }

        FilterItemsSource = new DXObservableCollection<FilterableTreeNode>(enumerable);
    }

    public ICommand NextCommand => _nextCommand;

    private bool CanNext()
    {
        return SelectedItem is ActionItemViewModel;
    }

    private void Next()
    {
        // Returns without effect when nothing runnable is selected, which covers a call that
        // bypasses CanNext.
        var value = SelectedItem as ActionItemViewModel;
        if (value is null)
            return;

        // The analytics event goes out before Run, with the item's Name as connect_type.
        _amplitudeService.СlickedChooseConnector(new Dictionary<string, object>
        {
            ["connect_type"] = value.Name
        });
        value.Run();
    }

    public bool IsInitialized
    {
        get => _isInitialized;
        private set => _isInitialized = value;
    }

    public async Task InitializeAsync()
    {
        // After one initialization has finished, later calls do nothing, so the add-connection
        // event is sent once per instance.
        if (!IsInitialized)
        {
            // The tree is built off the calling thread. FilterItemsSource then starts as an
            // unfiltered copy of all roots.
            ItemsSource = await Task.Run(() => SelectData());
            FilterItemsSource = new DXObservableCollection<FilterableTreeNode>(ItemsSource);
            IsInitialized = true;

            _amplitudeService.СlickedAddConnection();
        }
    }
}
