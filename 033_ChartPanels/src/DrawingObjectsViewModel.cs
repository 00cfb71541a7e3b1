/*
 * Backs a dialog that lists the drawing objects of the chart's current instrument and lets the
 * user select them, clear the selection or delete them. ItemsSource is filled from the
 * DrawingObjectManager the first time it is read, and Refresh rebuilds it in place after each
 * change. Each command handler first changes the chart through the engine or the manager, then
 * calls Refresh, then asks the chart view model to redraw its drawing objects. Every call on the
 * manager here is made while holding a lock on the manager itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Platform.DrawingObjects;
using ChartChangedArgs = SyveFen.Chartingg.ChartControl.ChartChangedArgs;

internal sealed class DrawingObjectsViewModel : ViewModelBase, IWithDefaultDialogSize
{
    /// <summary>
    /// Also serves as the lock object, so reads and selection changes in this class do not overlap
    /// with other code that locks the same manager.
    /// </summary>
    readonly DrawingObjectManager _chart;
    readonly ChartViewModel _customContext;
    /// <summary>
    /// Deferred so no drawing objects are read in the constructor; the first read of ItemsSource
    /// runs InitializeItems.
    /// </summary>
    readonly Lazy<ObservableCollection<DrawingObjectViewModel>> _items;
    Size _defaultDialogSize;
    readonly ICommand _deleteCommand;
    readonly ICommand _deleteAllCommand;
    readonly ICommand _removeSelectionCommand;
    readonly ICommand _selectAllCommand;

    public DrawingObjectsViewModel(DrawingObjectManager chart, ChartViewModel customContext)
    {
        if (chart == null)
        {
            throw new ArgumentNullException(nameof(chart));
        }

        if (customContext == null)
        {
            throw new ArgumentNullException(nameof(customContext));
        }

        DefaultDialogSize = new Size(400, 400);
        _chart = chart;
        _customContext = customContext;
        _items = new Lazy<ObservableCollection<DrawingObjectViewModel>>(InitializeItems);
        // Enabled only while at least one listed item is marked Selected.
        _deleteCommand = new DelegateCommand(Delete, () => ItemsSource.Any(i => i.Selected));
        _deleteAllCommand = new DelegateCommand(DeleteAll, CanDeleteAll);
        _removeSelectionCommand = new DelegateCommand(RemoveSelection, CanRemoveSelection);
        _selectAllCommand = new DelegateCommand(SelectAll, CanSelectAll);
    }

    public ObservableCollection<DrawingObjectViewModel> ItemsSource => _items.Value;

    public Size DefaultDialogSize
    {
        get => _defaultDialogSize;
        set => SetValue(ref _defaultDialogSize, value);
    }

    /// <summary>
    /// Returns an empty array when the context has no engine or the engine has no instrument.
    /// Otherwise it copies the objects into an array under the lock, so the lock is not held while
    /// the collection is being updated.
    /// </summary>
    DrawingObjectViewModel[] GetDrawingObjects()
    {
        var instrument = _customContext?.Engine?.Instrument;

        if (instrument is null)
            return Array.Empty<DrawingObjectViewModel>();

        lock (_chart)
            return _chart
                .GetAllObjects(instrument)
                .Select(o => new DrawingObjectViewModel(o, _customContext, this))
                .ToArray();
    }

    /// <summary>
    /// Takes the new snapshot before clearing, then refills the same collection instance, so
    /// bindings to ItemsSource stay attached.
    /// </summary>
    public void Refresh()
    {
        var array = GetDrawingObjects();
        ItemsSource.Clear();
        foreach (var item in array)
            ItemsSource.Add(item);
    }

    /// <summary>
    /// Rebuilds the list after the engine call but does not call DrawNow, unlike the command
    /// handlers.
    /// </summary>
    public void RemoveObject(DrawingObject drawingObject)
    {
        _customContext.Engine.DeleteDrawingObject(drawingObject);
        Refresh();
    }

    public ICommand DeleteCommand => _deleteCommand;

    void Delete()
    {
        _customContext.Engine.RefreshDrawingObjects();
        Refresh();
        _customContext.DrawNow(ChartChangedArgs.DrawingObjects);
    }

    public ICommand DeleteAllCommand => _deleteAllCommand;

    /// <summary>
    /// Enabled whenever the list has any item, selected or not, the same condition CanSelectAll
    /// uses.
    /// </summary>
    bool CanDeleteAll()
    {
        return ItemsSource.Any();
    }

    void DeleteAll()
    {
        _customContext.Engine.ClearDrawings();
        Refresh();
        _customContext.DrawNow(ChartChangedArgs.DrawingObjects);
    }

    public ICommand RemoveSelectionCommand => _removeSelectionCommand;

    bool CanRemoveSelection()
    { 
        return ItemsSource.Any(i => i.Selected);
    }

    void RemoveSelection()
    {
        // Clears the selection flag on the manager's objects; Refresh then rebuilds the list so
        // the item view models show the new state.
        lock (_chart)
            _chart.SetAllSelected(false);
        Refresh();
        _customContext.DrawNow(ChartChangedArgs.DrawingObjects);
    }

    public ICommand SelectAllCommand => _selectAllCommand;

    bool CanSelectAll()
    {
        return ItemsSource.Count > 0;
    }

    void SelectAll()
    {
        lock (_chart)
            _chart.SetAllSelected(true);
        Refresh();
        _customContext.DrawNow(ChartChangedArgs.DrawingObjects);
    }

    private ObservableCollection<DrawingObjectViewModel> InitializeItems()
    { 
        return new ObservableCollection<DrawingObjectViewModel>(GetDrawingObjects());
    }
}
