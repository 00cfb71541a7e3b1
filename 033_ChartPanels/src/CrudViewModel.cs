/*
 * Abstract view-model base that loads models from a repository, wraps each one as an item in
 * ItemsSource, and exposes add, edit and delete commands. Derived classes supply the new-item
 * dialog, the edit and delete permission checks, and the conversion in both directions between
 * models and items. InitializeAsync loads only once, through LoadAsync, which builds a new
 * collection on a worker thread and then replaces ItemsSource. Edit and delete both act on
 * SelectedItem, and both commands can run only while it is not null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;

/// <summary>
/// T0 is the repository's model type and T1 the item type held in ItemsSource; both must be
/// reference types.
/// </summary>
abstract class CrudViewModel<T0, T1, T2> : ViewModelBase, ISupportInitializeAsync
    where T0 : class
    where T1 : class
{
    private readonly IRepository<T0, T2> _serviceBase;
    private T1 _selected;
    private ObservableCollection<T1> _itemsSource;
    private bool _initialized;

    private readonly ICommand addCommand;
    private readonly ICommand editCommand;
    private readonly ICommand deleteCommand;

    protected CrudViewModel(IRepository<T0, T2> serviceBase)
    {
        if (serviceBase == null)
            throw new ArgumentNullException(nameof(serviceBase));

        _serviceBase = serviceBase;

        // Starts with an empty collection so bindings and Add have a list before LoadAsync runs.
        ItemsSource = new ObservableCollection<T1>();

        addCommand = new DelegateCommand(
            () => Add(),
            () => CanAdd());

        editCommand = new DelegateCommand(
            () => Edit(),
            () => CanEdit());

        deleteCommand = new DelegateCommand(
            () => Delete(),
            () => CanDelete());
    }

    public T1 SelectedItem
    {
        get => _selected;
        set => SetValue(ref _selected, value);
    }

    public ObservableCollection<T1> ItemsSource
    {
        get => _itemsSource;
        set => SetValue(ref _itemsSource, value);
    }

    ObservableCollection<T1> CreateItemsSource()
    {
        // LoadItems is enumerated here, inside Task.Run, so the repository call and the mapping
        // both run off the calling thread.
        var result = new ObservableCollection<T1>(LoadItems());

        return result;
    }

    protected virtual System.Collections.Generic.IEnumerable<T1> LoadItems() => _serviceBase.GetAll().Select(ToViewModel);

    protected virtual void OnItemAdded(T1 item)
    {

    }

    protected virtual void OnItemEdited(T1 item)
    {

    }

    public virtual async Task LoadAsync()
    {
        var itemsSource = await Task.Run(CreateItemsSource);
        // Assigned after the await, which resumes on the captured context; the previous collection
        // instance is replaced, not updated.
        ItemsSource = itemsSource;
    }

    public bool IsInitialized
    {
        get => _initialized;
        private set => _initialized = value;
    }

    public async Task InitializeAsync()
    {
        // IsInitialized becomes true only after LoadAsync completes, so a call that throws leaves
        // later calls free to load again.
        if (IsInitialized)
            return;

        await LoadAsync();
        IsInitialized = true;
    }

    public ICommand AddCommand => addCommand;

    protected virtual bool CanAdd() => true;

    void Add()
    {
        var dialog = GetNewItem();
        // A dialog that is not OK changes nothing.
        if (!dialog.IsOk)
            return;

        var item = dialog.Result;
        var itemVM = ToViewModel(item);
        // The item is in ItemsSource before the repository call, and OnItemAdded runs only after
        // that call returns.
        ItemsSource.Add(itemVM);

        _serviceBase.Update(item);

        OnItemAdded(itemVM);
    }

    public ICommand EditCommand => editCommand;

    protected virtual bool CanEdit() => SelectedItem != null;

    void Edit()
    {
        // Read into a local so every later step uses the same item even if the selection changes.
        var selected = SelectedItem;
        if (!IsEditAllowed(selected))
            return;

        var item = ToModel(selected);

        _serviceBase.Add(item);

        OnItemEdited(selected);
    }

    public ICommand DeleteCommand => deleteCommand;

    protected virtual bool CanDelete() => SelectedItem != null;

    void Delete()
    {
        var selected = SelectedItem;
        if (!IsDeleteAllowed(selected))
            return;

        var item = ToModel(selected);
        // The item leaves ItemsSource before the repository call is made.
        ItemsSource.Remove(selected);
        _serviceBase.Delete(item);
    }

    /// <summary>
    /// Result is read only when IsOk is true.
    /// </summary>
    protected abstract DialogResult<T0> GetNewItem();

    protected abstract bool IsEditAllowed(T1 viewModel);

    protected abstract bool IsDeleteAllowed(T1 viewModel);

    protected abstract T1 ToViewModel(T0 model);

    protected abstract T0 ToModel(T1 viewModel);
}
