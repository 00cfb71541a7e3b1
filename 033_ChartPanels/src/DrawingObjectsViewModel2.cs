/*
 * Represents one chart panel's drawing objects as a single tree node inside a time-frame panel.
 * Each cached drawing object is wrapped in an item view model. The node keeps its own Count and
 * the workspace manager's running total of drawing objects in step with its collection. Removal
 * goes through RemoveItem, which removes the object from the chart, then drops and disposes its
 * item; when the last item goes, RemoveAll takes the whole group out of the time-frame panel. The
 * delete command asks for confirmation before removing everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;

internal sealed class DrawingObjectsViewModel2 : ViewModelBase, IDrawingObjectItem, IItemsHost<IDrawingObjectItem>, IProblemTreeNode, IDisposable, IDrawingsListGroup
{
    public DrawingObjectsViewModel2(
        WorkspaceManagerViewModel service,
        TimeFramePanelViewModel platform,
        ChartPanelViewModel2 context)
    {
        if (service is null)
            throw new ArgumentNullException(nameof(service));
        if (platform is null)
            throw new ArgumentNullException(nameof(platform));
        if (context is null)
            throw new ArgumentNullException(nameof(context));

        this.workspaceManager = service;
        this.timeFramePanel = platform;
        this.chartPanel = context;

        Name = Strings.DrawingObjectsList;
        // The lazy sequence from GetDrawingObjectViewModels is enumerated once here, when the
        // collection copies it.
        this.itemsSource = new DXObservableCollection<IDrawingObjectItem>(GetDrawingObjectViewModels(context));
        // The initial items are added to the total in one step before the handler is attached, so
        // they are counted once. After that, each Add or Remove event moves the total by one.
        service.TotalDrawingObjects += (ItemsSource as System.Collections.ICollection)!.Count;
        Count = (ItemsSource as System.Collections.ICollection)!.Count;
        (ItemsSource as System.Collections.Specialized.INotifyCollectionChanged)!.CollectionChanged += OnCollectionChanged;

        IsExpanded = false;
        this.removeCommand = new DelegateCommand(ExecuteDeleteCommand);
    }

    public int Count
    {
        get => count;
        set => SetProperty(ref count, value, nameof(Count));
    }

    public void RemoveItem(DrawingObjectItemViewModel drawingObject)
    {
        // The chart is updated first. Removing the item from the collection then raises
        // CollectionChanged, which lowers the workspace total and Count.
        this.chartPanel.RemoveDrawingObject(drawingObject.Model);

        (ItemsSource as System.Collections.IList).Remove(drawingObject);
        drawingObject.Dispose();
        // When RemoveItem is called from RemoveAll's loop, the last removal re-enters RemoveAll,
        // and that inner loop finds the collection already empty.
        if ((ItemsSource as System.Collections.IList).Count == 0)
            RemoveAll();
    }

    private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Count is refreshed for every action, while the workspace total changes only on Add and
        // Remove. For example, with a total of 10, one removal leaves 9.
        Count = (ItemsSource as System.Collections.IList).Count;
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                int added = this.workspaceManager.TotalDrawingObjects;
                this.workspaceManager.TotalDrawingObjects = added + 1;
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                int removed = this.workspaceManager.TotalDrawingObjects;
                this.workspaceManager.TotalDrawingObjects = removed - 1;
                break;
        }
    }

    private IEnumerable<IDrawingObjectItem> GetDrawingObjectViewModels(ChartPanelViewModel2 drawer)
    {
        // This is deferred: nothing is wrapped until the caller enumerates the result.
        foreach (var item in drawer.Core.Engine.DrawingObjects.GetCachedObjects().Select(DrawingObjectToViewModel))
        {
            yield return item;
        }
    }

    public bool? IsExpanded
    {
        get => isExpanded;
        set => SetProperty(ref isExpanded, value, nameof(IsExpanded));
    }

    public string Name
    {
        get => name;
        set => SetProperty(ref name, value, nameof(Name));
    }

    public DrawingObjectType ItemType => type;
    public ObservableCollection<FixItemViewModel> Problems => problems;

    public void Refresh()
    {
        // All listed problems are handed to the shared fix-all helper with this node as the host.
        ViewModelExtensions.FixAllProblems<IDrawingObjectItem>(this);
    }

    public DXObservableCollection<IDrawingObjectItem> ItemsSource => itemsSource;

    public void RemoveAll()
    {
        timeFramePanel.ItemsSource.Remove(this);
        // The loop always takes index 0 because each RemoveItem call shrinks the collection. The
        // cast throws for any item that is not a DrawingObjectItemViewModel.
        while (ItemsSource.Count > 0)
        {
            var item = (DrawingObjectItemViewModel)ItemsSource[0];
            RemoveItem(item);
        }
        // By this point the collection is empty, so this Dispose call has no items left to
        // dispose.
        Dispose();
    }

    public void Dispose()
    {
        // Items are disposed but stay in the collection.
        foreach (var item in ItemsSource)
            item.Dispose();
    }

    public ICommand DeleteCommand => removeCommand;

    private void ExecuteDeleteCommand()
    {
        var result = DialogExtensions3.ShowConfiguredMessageBox(
             this,
             BRARIVIA.Localization.Strings.DeleteAllDrawingObjectsQuestion,
             BRARIVIA.Localization.Strings.WorkspaceManage,
             MessageBoxButton.YesNo,
             MessageBoxImage.Question,
             EmbeddedStringLoader.Lookup(1805379895));

        // Any answer other than Yes cancels the deletion.
        if (result != MessageBoxResult.Yes)
            return;

        RemoveAll();
    }

    private DrawingObjectItemViewModel DrawingObjectToViewModel(DrawingObject drawingObject) =>
        new DrawingObjectItemViewModel(this, drawingObject).SetParentViewModel(this);

    private bool? isExpanded;
    private string name;
    private int count;
    private readonly WorkspaceManagerViewModel workspaceManager;
    private readonly TimeFramePanelViewModel timeFramePanel;
    private readonly ChartPanelViewModel2 chartPanel;
    private readonly DrawingObjectType type = DrawingObjectType.DrawingObjectsList;
    private readonly ObservableCollection<FixItemViewModel> problems = new();
    private readonly DXObservableCollection<IDrawingObjectItem> itemsSource;
    private readonly ICommand removeCommand;
}
