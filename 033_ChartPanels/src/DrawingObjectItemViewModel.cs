/*
 * Presents one drawing object as a tree item in the drawing-objects list owned by
 * DrawingObjectsViewModel2. Name and kind are taken from the model once, at construction, and held
 * in readonly fields. DeleteCommand asks the user to confirm and then calls Delete, which removes
 * the item through the owner's RemoveItem. Delete itself shows no prompt. Refresh executes the
 * commands of the fix items held in Problems.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;
using Utils.Common;
using Utils.Common.Logging;

internal sealed class DrawingObjectItemViewModel :
    DevExpress.Mvvm.ViewModelBase,
    IDrawingObjectItem,
    IItemsHost<IDrawingObjectItem>,
    IProblemTreeNode,
    IDisposable,
    INestedControlOperation
{
    [NotNull]
    private readonly DrawingObjectsViewModel2 _owner;

    /// <summary>
    /// Null until set. Changes go through SetProperty, which raises PropertyChanged only when the
    /// value differs.
    /// </summary>
    private bool? _isExpanded;

    [NotNull]
    private readonly DrawingObject _model;

    [NotNull]
    private readonly string _name;

    private readonly DrawingObjectType _type;

    [NotNull]
    private readonly ICommand _deleteCommand;
    
    [NotNull]
    private readonly ObservableCollection<FixItemViewModel> _problems = new ObservableCollection<FixItemViewModel>();

    public DrawingObjectItemViewModel([NotNull] DrawingObjectsViewModel2 owner, [NotNull] DrawingObject model)
    {
        if (owner == null)
        {
            throw new ArgumentNullException(nameof(owner));
        }

        _owner = owner;
        _model = model;
        _name = model.Name;
        // The kind is derived from the model once here, so ItemType keeps this value for the
        // item's lifetime.
        _type = ViewModelExtensions.GetDrawingKind(model);
        // ItemsSource is get-only and set to null here, so this item has no child items.
        ItemsSource = null;
        _deleteCommand = new DelegateCommand(OnDelete);
    }

    [NotNull]
    public DrawingObject Model => _model;

    public bool? IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value, nameof(IsExpanded));
    }

    public string Name => _name;

    public DrawingObjectType ItemType => _type;

    public ObservableCollection<FixItemViewModel> Problems => _problems;

    public void Refresh()
    {
        ViewModelExtensions.ExecuteFixCommands(Problems);
    }

    public DXObservableCollection<IDrawingObjectItem> ItemsSource { get; }

    public void Dispose()
    {
    }

    public void Delete()
    {
        _owner.RemoveItem(this);
    }

    [NotNull]
    public ICommand DeleteCommand => _deleteCommand;

    private void OnDelete()
    {
        var message = Strings.DeleteDrawingObjectQuestion.Put(Name);
        var result = DialogExtensions3.ShowConfiguredMessageBox(
            this,
            message, 
            Strings.WorkspaceManage, 
            MessageBoxButton.YesNo,
            MessageBoxImage.Question,
            null);
        // Only an explicit Yes deletes. No, or closing the box, leaves the item in place.
        if (result != MessageBoxResult.Yes)
        {
            return;
        }
            
        Delete();
    }
}
