/*
 * A tree node that stands for one drawing object on a chart panel and lists the problems found for
 * it. It keeps the workspace editor, the problem group and the chart so that it can update all of
 * them. Remove, which Close and DeleteCommand also call, lowers the editor's drawing-object count,
 * takes the node out of its group and marks it deleted. Activate takes the drawing object out of
 * the chart's settings only after that mark is set, so Remove must run before Activate has any
 * effect.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Settings.Charting;

internal sealed class DrawingNodeViewModel : ViewModelBase, IProblemItemViewModel, IChartPanelElement, IActivatableItem, IItemsHost<IActivatableItem>, IProblemTreeNode
{
    private readonly ChartPanelViewModel _chart;
    private readonly DrawingObject _drawingObject;
    private readonly WorkspaceEditorViewModel _problemControl;
    private readonly ProblemGroup _problemGroup;
    private readonly string _name;
    private readonly DrawingObjectType _itemType;
    private readonly ICommand _deleteCommand;
    private bool _isDeleted;
    private bool? _isExpanded;
    private readonly ObservableCollection<FixItemViewModel> _problems = new();

    /// <summary>
    /// Only problemControl is checked for null. A null drawingObject still fails here with a
    /// NullReferenceException when its Name is read. Name and kind are read once, so later changes
    /// to the drawing object do not show on the node.
    /// </summary>
    public DrawingNodeViewModel(WorkspaceEditorViewModel problemControl, DrawingObject drawingObject, ChartPanelViewModel chart, ProblemGroup problemGroup)
    {
        if (problemControl is null)
            throw new ArgumentNullException(nameof(problemControl));

        _chart = chart;
        _problemControl = problemControl;
        _problemGroup = problemGroup;
        _drawingObject = drawingObject;
        _name = drawingObject.Name;
        ItemsSource = new DXObservableCollection<IActivatableItem>();
        _itemType = ViewModelExtensions.GetDrawingKind(drawingObject);
        _deleteCommand = new DelegateCommand(
            () => Remove());
    }

    public DrawingObject DrawingObject => _drawingObject;

    public ChartPanelViewModel Chart => _chart;

    public bool? IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value, () => IsExpanded);
    }

    public string Name => _name;

    public DrawingObjectType ItemType => _itemType;

    public ObservableCollection<FixItemViewModel> Problems => _problems;

    public void Refresh()
    {
        // Refresh runs every fix command in this node's problem list through the shared helper.
        ViewModelExtensions.ExecuteFixCommands(_problems);
    }

    public DXObservableCollection<IActivatableItem> ItemsSource { get; }

    public void Remove()
    {
        _problemControl.TotalDrawingObjects--;
        _problemGroup.RemoveItem(this);
        _isDeleted = true;
    }

    public void Close() => Remove();

    public void Activate()
    {
        // Until Remove has set _isDeleted, this returns at once and the chart settings stay as
        // they are.
        if (!_isDeleted)
            return;
        
        // The object is removed only when the panel's Parameter is a ChartSettings; for any other
        // parameter type, nothing happens.
        if (_chart.Panel.Parameter is ChartSettings chartSettings)
            chartSettings.DrawingObjectses.Remove(DrawingObject);
    }

    public ICommand DeleteCommand
    {
        get => _deleteCommand;
    }
}
