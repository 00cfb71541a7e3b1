/*
 * Keeps a grid-bound list of news notifications in step with an IServerSession and refreshes it on
 * a timer. The constructor seeds the list from the session's current items and subscribes to its
 * changed, closed and started events; each handler marshals its work to the GUI thread. Initialize
 * runs one refresh, then starts a timer whose ticks call RefreshAsync again. Refresh interval and
 * maximum count come from CommonSettings, which are saved and restored together with the grid
 * layout through the parameter interface. OnClose with CloseMainWindow detaches the session
 * handlers and disposes the timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Grid;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

[Guid("91CE666E-BBD0-4E62-B469-12BA9BF8DA6E")]
internal sealed class NewsListViewModel : LoggerSourceViewModelBase, IClosableViewModel, IParameterizedViewModel<NewsListSettings>, ISupportInitialize, IGridHost, GridControlStoreHost
{
    private readonly IServerSession _newsSource;
    private readonly IComparer<Notification> _newsComparer;
    /// <summary>
    /// Lower bound for the timer period, applied by GetPeriod.
    /// </summary>
    private readonly TimeSpan _minimalRefreshInterval = TimeSpan.FromSeconds(10);

    private ResettableTimer _timer;
    private bool _isInitialized;
    private string _gridControlSettings;
    private DXObservableCollection<Notification> _newsItems;
    private Notification _selectedItem;
    private bool _isRefreshing;
    private DateTime? _lastUpdateTime;
    private bool _hasError;

    private readonly NewsFeedsViewModel _newsFeedsSettings;
    private readonly NewsSettingsViewModel _commonNewsSettings;
    private GridControl _gridControl;
    private readonly IDelegateCommand _refreshCommand;
    private readonly IDelegateCommand _openNewsCommand;

    public NewsListViewModel(IServerSession newsSource, INewsFeedSettingsRepository localization)
    {
        if (newsSource == null)
            throw new ArgumentNullException(nameof(newsSource));

        if (localization == null)
            throw new ArgumentNullException(nameof(localization));

        _newsComparer = new TimeDescendingComparer();
        _newsSource = newsSource;
        // The list is seeded before the change handler is attached. Later additions and removals
        // arrive through OnNewsReceived.
        NewsSource = new DXObservableCollection<Notification>(_newsSource.GetItems());
        _newsFeedsSettings = new(localization, this);
        _commonNewsSettings = new();
        _commonNewsSettings.PropertyChanged += OnCommonNewsSettingsPropertyChanged;
        _newsSource.AddChangedHandler(OnNewsReceived);
        _newsSource.AddClosedHandler(OnCatalogRefresh);
        _newsSource.AddStartedHandler(OnCatalogLoad);

        _refreshCommand = new DelegateCommand(OnRefresh, CanRefresh);
        _openNewsCommand = new DelegateCommand<Uri>(OnOpenNews, CanOpenNews);
    }

    public DXObservableCollection<Notification> NewsSource
    {
        get => _newsItems;
        set => SetProperty(ref _newsItems, value, nameof(NewsSource));
    }

    public Notification SelectedItem
    {
        get => _selectedItem;
        set => SetProperty(ref _selectedItem, value, nameof(SelectedItem));
    }

    public bool IsRefreshing
    {
        get => _isRefreshing;
        set => SetProperty(ref _isRefreshing, value, nameof(IsRefreshing));
    }

    public DateTime? LastUpdateTime
    {
        get => _lastUpdateTime;
        set => SetProperty(ref _lastUpdateTime, value, nameof(LastUpdateTime));
    }

    public bool HasError
    {
        get => _hasError;
        set => SetProperty(ref _hasError, value);
    }

    public string GridControlSettings
    {
        get => _gridControlSettings;
        set => SetProperty(ref _gridControlSettings, value);
    }

    public NewsFeedsViewModel NewsFeedsSettings => _newsFeedsSettings;

    public NewsSettingsViewModel CommonSettings => _commonNewsSettings;

    /// <summary>
    /// async void, so callers cannot await it and any exception escapes to the synchronization
    /// context.
    /// </summary>
    public async void Initialize()
    {
        if (!_isInitialized)
        {
            // The flag is set before the first await, so a second call made while the refresh is
            // still pending does nothing.
            _isInitialized = true;
            _newsSource.SetCapacity(CommonSettings.MaximumCount);
            await RefreshAsync();
            // The timer is created only after the first refresh finishes. Until then, interval
            // changes and RefreshCommand have no timer to act on.
            _timer = new ResettableTimer {Period = GetPeriod()};
            _timer.Activated += OnTimerActivated;
            _timer.Reset();
            RefreshCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Errors are logged and exposed through HasError rather than thrown, so the timer loop keeps
    /// running after a failure.
    /// </summary>
    public async Task RefreshAsync()
    {
        try
        {
            HasError = false;
            await _newsSource.StopAsync();
        }
        catch (Exception exception)
        {
            HasError = true;
            this.LogError("Failed to refresh news", exception, true);
        }
    }

    /// <summary>
    /// Uses IntervalRefresh only when it is strictly greater than the minimum. For example, 5s
    /// gives 10s, exactly 10s gives 10s, 30s gives 30s, and a missing value gives 10s.
    /// </summary>
    private TimeSpan GetPeriod()
    {
        return CommonSettings?.IntervalRefresh is { } existingValue && existingValue > _minimalRefreshInterval
            ? existingValue
            : _minimalRefreshInterval;
    }

    private void OnCommonNewsSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        var source = (NewsSettingsViewModel) sender;

        if (e.PropertyName == nameof(NewsSettingsViewModel.IntervalRefresh))
        {
            // Settings can change before Initialize creates the timer. In that case the new
            // interval is picked up by GetPeriod when the timer is built.
            if (_timer != null)
            {
                _timer.Period = GetPeriod();
                _timer.Reset();
            }
        }
        else if (e.PropertyName == nameof(NewsSettingsViewModel.MaximumCount))
            _newsSource.SetCapacity(source.MaximumCount);
    }

    private void OnCatalogRefresh(object sender, EventArgs e)
    {
        // Wired to the session's closed event, so the list shows as refreshing from that point
        // until the started event arrives.
        this.GuiAsync(() => IsRefreshing = true);
    }

    private void OnCatalogLoad(object sender, EventArgs e)
    {
        // Wired to the started event. It records the completion time and clears the refreshing
        // flag.
        this.GuiAsync(() =>
        {
            LastUpdateTime = DateTime.Now;
            IsRefreshing = false;
        });
    }

    private void OnNewsReceived(object sender, TradesChangedEventArgs e)
    {
        this.GuiAsync(() => UpdateNews(e));
    }

    private void UpdateNews(TradesChangedEventArgs e)
    {
        var source = NewsSource;
        // Groups the removals and insertions into one grid update instead of one per item.
        using var _ = ResourceHelpers.CreateGridUpdateScope(this, true);

        // Holds the IDs of removed items. Removals run before additions, so an item that is both
        // removed and re-added ends up present.
        var newNewsIDs = e.GetRemovedTrades()?.Select(item => item.Id).ToArray();
        if (newNewsIDs != null)
            source.RemoveWhere(existingNews => newNewsIDs.Contains(existingNews.Id));

        // AddSorted with TimeDescendingComparer keeps each insert in time-descending order without
        // re-sorting the whole list.
        foreach (Notification newsItem in e.GetAddedTrades() ?? Enumerable.Empty<Notification>())
            source.AddSorted(newsItem, _newsComparer);
    }

    private async void OnTimerActivated()
    {
        await RefreshAsync();
        // The reset happens only after the refresh completes, so the next period is counted from
        // its end and ticks never overlap.
        _timer?.Reset();
    }

    DevExpress.Xpf.Grid.GridControl IGridHost.GridControl
    {
        get => _gridControl;
        set => _gridControl = value;
    }

    ClosingResponse IClosableViewModel.RequestClose(CloseReason reason)
    {
        return new ClosingResponse();
    }

    void IClosableViewModel.OnClose(CloseReason reason)
    {
        // Closes for any other reason leave the subscriptions and the timer in place.
        if (reason != CloseReason.CloseMainWindow)
            return;

        _newsSource.RemoveChangedHandler(OnNewsReceived);
        _newsSource.RemoveClosedHandler(OnCatalogRefresh);
        _newsSource.RemoveStartedHandler(OnCatalogLoad);
        if (_timer != null)
        {
            _timer.Activated -= OnTimerActivated;
            _timer.Dispose();
        }
    }

    void IParameterizedViewModel<NewsListSettings>.ParameterOnChanged(ParameterSource source, NewsListSettings parameter)
    {
        // Restores the settings model first and then the grid layout from the saved string.
        CommonSettings.Model = parameter.CommonSettings;
        this.RestoreGridControl(parameter.GridLayout);
    }

    NewsListSettings IParameterizedViewModel<NewsListSettings>.GetParameter(ParameterTargets target)
    {
        // SaveGridControl supplies the serialized layout to this factory, which pairs it with a
        // fresh copy of the common settings.
        return this.SaveGridControl(gridLayout => new NewsListSettings
        {
            GridLayout = gridLayout,
            CommonSettings = CommonSettings.CreateItem()
        });
    }

    /// <summary>
    /// Обновление
    /// </summary>
    public IDelegateCommand RefreshCommand => _refreshCommand;

    private bool CanRefresh()
    {
        // Disables manual refresh while the session is between its closed and started events.
        return !IsRefreshing;
    }

    private void OnRefresh()
    {
        // Does nothing before Initialize has created the timer.
        _timer?.Flush();
    }

    public IDelegateCommand OpenNewsCommand => _openNewsCommand;

    private bool CanOpenNews(Uri uri)
    {
        return uri != null;
    }

    private void OnOpenNews(Uri uri)
    {
        // A failure to open the link is logged and does not propagate to the command.
        try
        {
            NetworkHelper.OpenLink(uri.ToString(), true);
        }
        catch (Exception exception)
        {
            this.LogError(nameof(Process.Start), exception, true);
        }
    }
}
