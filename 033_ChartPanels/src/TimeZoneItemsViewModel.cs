/*
 * Keeps an editable list of time-zone setting view models backed by an ITimeZoneStore.
 * InitializeAsync loads the list once, building it on a thread-pool thread. Each item created here
 * reports edits through OnChanged, which raises IsChanged. ApplyChanges then pushes every item
 * back into its model and writes the whole set to the store. LoadNewItemsAsync appends only store
 * entries whose model is not already listed. Dispose detaches the edit handlers.
 */
using System.Runtime.CompilerServices;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Platform.Settings.Common;

internal abstract class TimeZoneItemsViewModel : ViewModelBase, IDisposable, BRARIVIA.Docking.ViewModels.ISupportInitializeAsync
{
    private readonly ITimeZoneStore model;
    private bool isBusy;
    private bool isChanged;
    private readonly DXObservableCollection<TimeZoneSettingsViewModel> itemsSource;
    private bool isInitialized;

    public TimeZoneItemsViewModel(ITimeZoneStore store)
    {
        model       = store ?? throw new ArgumentNullException(nameof(store));
        itemsSource = [];
    }
    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }

    public DXObservableCollection<TimeZoneSettingsViewModel> ItemsSource => itemsSource;

    public bool IsChanged
    {
        get => isChanged;
        protected set => SetProperty(ref isChanged, value);
    }

    public bool IsInitialized
    {
        get => isInitialized;
        private set => isInitialized = value;
    }

    /// <summary>
    /// Each item reloads its own model values. The store is not read again.
    /// </summary>
    public void ResetChanges()
    {
        foreach (var item in ItemsSource)
            item.ReloadFromModel();

        IsChanged = false;
    }

    /// <summary>
    /// A second call returns at once, so ApplyChanges can call this without reloading.
    /// IsInitialized is set only after the items are added.
    /// </summary>
    public async Task InitializeAsync()
    {
        if (IsInitialized)
            return;

        ItemsSource.Clear();

        var items = await Task.Run(GetItemsArray);

        ItemsSource.AddRange(items);

        IsInitialized = true;

        OnReset();
    }

    public async Task LoadNewItemsAsync()
    {
        if (!IsInitialized)
            return;

        // The delta is worked out off the calling thread, but ItemsSource is only changed after
        // the await.
        var items = await Task.Run(GetDelta);

        ItemsSource.AddRange(items);
    }

    /// <summary>
    /// Does nothing until some item has reported an edit.
    /// </summary>
    public async Task ApplyChanges()
    {
        if (!IsChanged)
            return;

        await InitializeAsync();

        // All listed items are saved, not only the edited ones.
        await Task.Run(SaveChanges);
    }

    protected virtual void OnReset()
    {
    }
    /// <summary>
    /// SaveToModel must run first, so the returned model carries the view model's edits.
    /// </summary>
    protected virtual TimeZoneSettings Settings(TimeZoneSettingsViewModel item)
    {
        item.SaveToModel();

        return item.Model;
    }

    protected virtual IEnumerable<TimeZoneSettingsViewModel> GetItems()
    {
        return model.GetTimeZones().Select(CreateViewModelForIndicatorItem);
    }

    protected TimeZoneSettingsViewModel CreateViewModelForIndicatorItem(TimeZoneSettings settings)
    {
        var item = new TimeZoneSettingsViewModel(settings).SetParentViewModel(this);

        // This handler is why any edit marks the list as changed. Dispose removes it again.
        item.AddTimeZoneChangedHandler(OnChanged);

        return item;
    }
    protected virtual void OnChanged(object sender, ExchangeChangedEventArgs e)
    {
        IsChanged = true;
    }
    /// <summary>
    /// Handlers are removed only when disposing is true. A false argument does nothing here.
    /// </summary>
    protected virtual void OnIsActiveChanged(bool disposing)
    {
        if (!disposing)
            return;

        foreach (var item in ItemsSource)
            item.RemoveTimeZoneChangedHandler(OnChanged);
    }
    public void Dispose()
    {
        OnIsActiveChanged(true);
        GC.SuppressFinalize(this);
    }

    private TimeZoneSettingsViewModel[] GetItemsArray()
    {
        return GetItems().ToArray();
    }

    /// <summary>
    /// For example, if the list holds models A and B and the store returns A, B and C, only the new
    /// view model for C is returned.
    /// </summary>
    private HashSet<TimeZoneSettingsViewModel> GetDelta()
    {
        var comparer = new TimeZoneItemComparer();

        var wd = new HashSet<TimeZoneSettingsViewModel>(ItemsSource, comparer);

        var nwd = new HashSet<TimeZoneSettingsViewModel>(GetItems(), comparer);

        nwd.ExceptWith(wd);

        return nwd;
    }
    
    private void SaveChanges()
    {
        var timeZones = ItemsSource.Select(Settings).ToArray();
        
        model.SetTimeZones(timeZones);
    }
    /// <summary>
    /// Treats two view models as equal when their models are the same reference or compare equal.
    /// Hashing uses the model's hash, or 0 when the item or its model is null.
    /// </summary>
    private sealed class TimeZoneItemComparer : IEqualityComparer<TimeZoneSettingsViewModel>
    {
        public bool Equals(TimeZoneSettingsViewModel x, TimeZoneSettingsViewModel y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if ((x == null ? null : x.Model) == (y?.Model))
                return true;

            return Equals(x?.Model, y?.Model);
        }

        public int GetHashCode(TimeZoneSettingsViewModel item)
        {
            return item?.Model is not null ? item.Model.GetHashCode() : 0;
        }
    }
}
