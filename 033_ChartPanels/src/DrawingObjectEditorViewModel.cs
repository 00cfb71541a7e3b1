/*
 * Backs an editor dialog for one drawing object on a chart. The object arrives as the dialog
 * parameter and becomes SelectedObject. While it is selected, any property change on it redraws
 * the drawings of its chart. The commands reset the object, save it as the default, delete it from
 * its chart model and close the window. Most of them can run only while an object is selected.
 * Dispose unhooks the property-change handler from the current object.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using OBVENO.Indicators.Filters;

using DevExpress.Mvvm;

using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;

using RX = DevExpress.Mvvm.DelegateCommand;

public sealed class DrawingObjectEditorViewModel : LoggerSourceViewModelBase,
  IWithDefaultDialogSize, IDisposable {

  DrawingObject? selectedObject;
  Size defaultDialogSize;
  readonly ICommand resetCommand;
  readonly ICommand saveAsDefaultCommand;
  readonly ICommand removeCommand;
  readonly ICommand valueOnChangedCommand;
  readonly IDelegateCommand closeCommand;
  /// <summary>
  /// Starts true; ResetCommand turns it off only for the duration of a reset.
  /// </summary>
  bool isEnabledLoadingBehavior = true;

  public DrawingObjectEditorViewModel() {
    this.DefaultDialogSize = new Size(400, 600);

    this.resetCommand = new RX(this.ResetCommand_OnExecute, () => this.SelectedObject != null);
    this.saveAsDefaultCommand = new RX(this.SaveAsDefaultCommand_OnExecute, this.SaveAsDefaultCommand_CanExecute);
    this.removeCommand = new RX(this.RemoveCommand_OnExecute, this.RemoveCommand_CanExecute);
    // Redraws the drawings layer of the selected object's chart.
    this.valueOnChangedCommand = new RX(() => this.SelectedObject?.ChartCore.DrawNow(SyveFen.Chartingg.ChartControl.ChartChangedArgs.Drawings),
      this.ValueOnChangedCommand_CanExecute);
    this.closeCommand = new RX(this.CloseCommand_Execute);
  }

  public DrawingObject? SelectedObject {
    get => this.selectedObject;
    // Unhooking the old object before hooking the new one keeps one subscription at a time. The
    // early return on the same reference keeps a repeated assignment from adding the handler
    // twice.
    set {
      if (value == this.selectedObject) {
        return;
      }
      if (this.selectedObject != null) {
        this.selectedObject.PropertyChanged -= this.OnSelectedObjectOnPropertyChanged;
      }

      this.selectedObject = value;
      if (this.selectedObject != null) {
        this.selectedObject.PropertyChanged += this.OnSelectedObjectOnPropertyChanged;
      }

      this.RaisePropertyChanged(nameof(this.SelectedObject));
    }
  }

  public Size DefaultDialogSize {
    get => this.defaultDialogSize;
    set => this.SetProperty(ref this.defaultDialogSize, value, nameof(this.DefaultDialogSize));
  }

  public bool IsEnabledLoadingBehavior {
    get => this.isEnabledLoadingBehavior;
    set => this.SetValue(ref this.isEnabledLoadingBehavior, value, nameof(this.IsEnabledLoadingBehavior));
  }

  void OnSelectedObjectOnPropertyChanged(object? sender, PropertyChangedEventArgs e) {
    this.SelectedObject?.ChartCore?.DrawNow(SyveFen.Chartingg.ChartControl.ChartChangedArgs.Drawings);
  }

  protected override void OnParameterChanged(object? parameter) {

    base.OnParameterChanged(parameter);
    // Parameters that are not drawing objects leave the current selection unchanged.
    if (parameter is DrawingObject value) {
      this.SelectedObject = value;
    }
  }

  public ICommand ResetCommand => this.resetCommand;

  void ResetCommand_OnExecute() {
    try {
      // The selection is cleared first so the object is unhooked while ReplaceWithCopy runs. It is
      // then redrawn and reselected, which hooks it again and raises SelectedObject so the editor
      // rebinds. The finally block restores loading behavior even if the replace throws.
      this.IsEnabledLoadingBehavior = false;
      DrawingObject? selectedObject = this.SelectedObject;
      this.SelectedObject = null;
      selectedObject?.ReplaceWithCopy();
      selectedObject?.ChartCore.DrawNow(SyveFen.Chartingg.ChartControl.ChartChangedArgs.Drawings);
      this.SelectedObject = selectedObject;
    } finally {
      this.IsEnabledLoadingBehavior = true;
    }
  }

  public ICommand SaveAsDefaultCommand => this.saveAsDefaultCommand;

  bool SaveAsDefaultCommand_CanExecute() {
    return this.SelectedObject is not null;
  }

  void SaveAsDefaultCommand_OnExecute() {
    this.SelectedObject?.SaveToFile();
  }

  public ICommand RemoveCommand => this.removeCommand;

  bool RemoveCommand_CanExecute() {
    return this.SelectedObject is not null;
  }

  void RemoveCommand_OnExecute() {
    // Without a selection the engine is null, so nothing is deleted, but the window still closes.
    ChartModel? drawingManager = this.SelectedObject?.ChartCore.Engine;
    drawingManager?.DeleteDrawingObject(this.SelectedObject!);
    this.GetService<ICurrentWindowService>().Close();
  }

  public ICommand ValueOnChangedCommand => this.valueOnChangedCommand;

  bool ValueOnChangedCommand_CanExecute() {
    return this.SelectedObject is not null;
  }

  public IDelegateCommand CloseCommand => this.closeCommand;

  void CloseCommand_Execute() {
    this.GetService<ICurrentWindowService>().Close();
  }

  /// <summary>
  /// Only unhooks the handler; SelectedObject keeps its reference.
  /// </summary>
  public void Dispose() {
    if (this.selectedObject is not null) {
      this.selectedObject.PropertyChanged -= this.OnSelectedObjectOnPropertyChanged;
    }
  }
}
