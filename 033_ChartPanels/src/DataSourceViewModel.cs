/*
 * Exposes a bindable collection that a subclass builds in CreateDataSource and manages its
 * lifetime. The explicit ISupportInitialize.Initialize runs the virtual Initialize at most once:
 * it creates the collection and, if the collection supports a parent view model, sets this view
 * model as its parent. OnEventRaised clears the collection through Unload, and Dispose disposes it
 * through Dispose2. DataSource stays null until initialization, so Unload and Dispose2 both
 * tolerate a missing collection.
 */
using BindingMode = FieldDescriptionAttribute.BindingMode;

[ClassFeature]
abstract class DataSourceViewModel<TItem, TKey> : BRARIVIA.Docking.ViewModels.LoggerSourceViewModelBase, GridControlStoreHost, BRARIVIA.Docking.ViewModels.Panels.ISupportInitialize, IEventListener, System.IDisposable
{
    protected abstract IBindableCollection<TItem, TKey> CreateDataSource();

    [FieldDescription]
    string gridControlSettings;

    public string GridControlSettings
    {
        get { return gridControlSettings; }
        set
        {
            // Equal values, including two nulls, return early, so no change notification is
            // raised.
            if (object.Equals(gridControlSettings, value))
                return;

            gridControlSettings = value;
            RaisePropertyChanged(nameof(GridControlSettings));
        }
    }

    bool disposed;

    public void Dispose()
    {
        if (disposed)
            return;

        // The flag is set before Dispose2 runs, so a repeated or reentrant Dispose call returns at
        // once.
        disposed = true;

        Dispose2(true);

        System.GC.SuppressFinalize(this);
    }

    [FieldDescription(Category = BindingMode.PrivateSetter)]
    IBindableCollection<TItem, TKey> dataSource;

    public IBindableCollection<TItem, TKey> DataSource
    {
        get { return dataSource; }
        private set
        {
            if (object.Equals(dataSource, value))
                return;

            dataSource = value;
            RaisePropertyChanged(nameof(DataSource));
        }
    }

    protected virtual void Initialize()
    {
        DataSource = CreateDataSource();

        if (DataSource is DevExpress.Mvvm.ISupportParentViewModel supportParentViewModel)
            supportParentViewModel.ParentViewModel = this;
    }

    protected virtual void Unload()
    {
        // Unload called before initialization finds no collection and does nothing.
        if (DataSource == null)
            return;

        DataSource.Clear();
    }

    public void OnEventRaised(object sender, System.EventArgs e)
    {
        Unload();
    }

    protected virtual void Dispose2(bool disposing)
    {
        if (disposing)
        {
            // Disposing before initialization finds no collection, so nothing is released.
            if (DataSource == null)
                return;

            DataSource.Dispose();
        }
    }

    bool initialized;

    void BRARIVIA.Docking.ViewModels.Panels.ISupportInitialize.Initialize()
    {
        if (initialized)
            return;

        // The flag is set before Initialize, so an Initialize that throws is not attempted again.
        initialized = true;

        Initialize();
    }
}
