/*
 * Base view model for a tree node that wraps a model raising PropertyChanged. The constructor
 * subscribes to the model, and every change is forwarded by property name to
 * OnModelPropertyChangedCore, which subclasses override. Dispose unsubscribes and disposes each
 * child in ItemsSource. Name and IsExpanded notify through SetProperty, Problems is one collection
 * created per node, and Refresh hands the node to ViewModelExtensions.FixAllProblems.
 */
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

internal abstract class ModelNodeViewModel<T> : ViewModelBase, IDrawingObjectItem, IItemsHost<IDrawingObjectItem>, IProblemTreeNode, IDisposable
    where T : INotifyPropertyChanged
{
    private readonly T model;
    private readonly ObservableCollection<FixItemViewModel> problems;
    private string name;
    /// <summary>
    /// Nullable so the expanded state can be left unset as well as true or false.
    /// </summary>
    private bool? isExpanded;
    private DXObservableCollection<IDrawingObjectItem> itemsSource;

    public abstract DrawingObjectType ItemType { get; }

    /// <summary>
    /// The null check runs before the subscription, so a missing model fails with
    /// ArgumentNullException instead of a NullReferenceException; ItemsSource stays null until a
    /// subclass assigns it.
    /// </summary>
    protected ModelNodeViewModel(T model)
    {
        problems = new ObservableCollection<FixItemViewModel>();
        if ((object)model == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805286796));
        }
        ItemsSource = null;
        this.model = model;
        model.PropertyChanged += OnModelPropertyChanged;
    }

    public T Model
    {
        get
        {
            return model;
        }
    }

    protected virtual void OnModelPropertyChangedCore(object sender, string propertyName)
    {
    }

    private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnModelPropertyChangedCore(sender, e.PropertyName);
    }

    public bool? IsExpanded
    {
        get
        {
            return isExpanded;
        }
        set
        {
            SetProperty(ref isExpanded, value, EmbeddedStringLoader.Lookup(1805371824));
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            SetProperty(ref name, value, EmbeddedStringLoader.Lookup(1805332050));
        }
    }

    public ObservableCollection<FixItemViewModel> Problems
    {
        get
        {
            return problems;
        }
    }

    public void Refresh()
    {
        ViewModelExtensions.FixAllProblems<IDrawingObjectItem>(this);
    }

    public DXObservableCollection<IDrawingObjectItem> ItemsSource
    {
        get
        {
            return itemsSource;
        }
        protected set
        {
            itemsSource = value;
        }
    }

    /// <summary>
    /// Only a true argument detaches the handler, which would otherwise keep this node reachable
    /// from the model, and disposes the child items; a null ItemsSource is skipped.
    /// </summary>
    protected virtual void DisposeManaged(bool disposing)
    {
        if (disposing)
        {
            T current = model;
            current.PropertyChanged -= OnModelPropertyChanged;
            DXObservableCollection<IDrawingObjectItem> items = ItemsSource;
            if (items != null)
            {
                foreach (IDrawingObjectItem item in items)
                {
                    item.Dispose();
                }
            }
        }
    }

    public virtual void Dispose()
    {
        DisposeManaged(true);
        GC.SuppressFinalize(this);
    }
}
