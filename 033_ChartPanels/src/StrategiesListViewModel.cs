/*
 * Shows the strategies from an ATM strategy collection and a chart strategy manager as one grid,
 * with Start, Stop, Settings and Delete commands that act on the selected row. A
 * StrategyCollection built from both services is the source of a FactoryCache, which wraps each
 * strategy in a view model made by CreateStrategyViewModel. The grid layout is saved to and
 * restored from StrategiesListSettings. A panel close is vetoed while any ATM strategy is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using OBVENO.Strategies;
using OBVENO.Strategies.ATM;
using DevExpress.Mvvm;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Strategies;
using Utils.Common;

[Guid("4ABFEB1C-5DDF-4748-859C-3BC41AA70939")]
[ClassFeature]
internal sealed class StrategiesListViewModel : DataSourceViewModel<StrategyViewModel, IStrategy>, 
  IParameterizedViewModel<StrategiesListSettings>,
  IClosableViewModel
{
  /// <summary>
  /// Kept so the factory can give each new row view model its matching service.
  /// </summary>
  private readonly IStrategyCollection atmStrategyCollection;
  private readonly IChartStrategyManager chartStrategyManager;
  /// <summary>
  /// Owned by this view model and disposed in Dispose2.
  /// </summary>
  private readonly StrategyCollection strategies;
  [FieldDescription]
  private StrategyViewModel selectedItem;
  private DelegateCommand startCommand;
  private DelegateCommand stopCommand;
  private DelegateCommand settingsCommand;
  private DelegateCommand deleteCommand;

  public StrategiesListViewModel(IStrategyCollection mqlService, IChartStrategyManager strategyManager)
  {
    if (mqlService == null) {
      throw new ArgumentNullException(nameof (mqlService));
    }

    if (strategyManager == null) {
      throw new ArgumentNullException(nameof (strategyManager));
    }

    atmStrategyCollection = mqlService;
    chartStrategyManager = strategyManager;
    strategies = new StrategyCollection(mqlService, strategyManager);
  }

  public ClosingResponse RequestClose(CloseReason reason)
  {
    // Only a panel close can be vetoed; any other reason gets a default response.
    if (reason != CloseReason.ClosePanel) {
      return new ClosingResponse();
    }

    // A null DataSource counts as zero. For example, two started ATM rows give Cancel true and a
    // message formatted with 2. With zero, Cancel is false although the message is still built.
    int activeAtmCount = DataSource?.Count(vm => vm != null && vm.Type == BRARIVIA.Platform.Settings.Strategies.StrategyTypes.ATM && vm.IsStarted) ?? 0;
    return new ClosingResponse
    {
      Cancel = activeAtmCount > 0,
      Message = BRARIVIA.Localization.Strings.YouHaveActiveATMStrategies.Put(activeAtmCount)
    };
  }

  public void OnClose(CloseReason reason)
  {
  }

  void IParameterizedViewModel<StrategiesListSettings>.ParameterOnChanged(
    ParameterSource source,
    StrategiesListSettings parameter)
  {
    // Restores the grid layout from the store held in the settings.
    this.RestoreGridControl(parameter.GridControlStore);
  }

  StrategiesListSettings IParameterizedViewModel<StrategiesListSettings>.GetParameter(ParameterTargets
    targets)
  {
    // Saves the grid layout and wraps the stored value in a new settings object.
    return this.SaveGridControl<StrategiesListSettings>(cachedValue => new StrategiesListSettings
    {
      GridControlStore = cachedValue
    });
  }

  /// <summary>
  /// Row view models are created on demand from the items of the strategies collection.
  /// </summary>
  protected override IBindableCollection<StrategyViewModel, IStrategy> CreateDataSource() => new FactoryCache<StrategyViewModel, IStrategy>(new System.Func<IStrategy, StrategyViewModel>(CreateStrategyViewModel)) {
    Source = strategies
  };

  protected override void Dispose2(bool disposing)
  {
    base.Dispose2(disposing);
    // The collection is disposed only on an explicit Dispose, not on the finalizer path.
    if (!disposing) {
      return;
    }

    strategies.Dispose();
  }

  private bool CanStart()
  {
    // No selection, or a false answer from the row, disables the command.
    System.Nullable<bool> nullable = this.SelectedItem?.CanStart();
    return nullable.HasValue && nullable.GetValueOrDefault();
  }

  [MethodOptions(Category = "CanStart")]
  private void Start()
  {
    // Does nothing when no row is selected.
    this.SelectedItem?.Start();
  }

  private bool CanStop()
  {
    System.Nullable<bool> nullable = this.SelectedItem?.CanStop();
    return nullable.HasValue && nullable.GetValueOrDefault();
  }

  [MethodOptions(Category = "CanStop")]
  private void Stop()
  {
    this.SelectedItem?.Stop();
  }

  private bool CanOpenSettings()
  {
    System.Nullable<bool> nullable = this.SelectedItem?.CanReset();
    return nullable.HasValue && nullable.GetValueOrDefault();
  }

  [MethodOptions(Category = "CanSettings")]
  private void OpenSettings()
  {
    this.SelectedItem?.Reset();
  }

  private bool CanDelete()
  {
    System.Nullable<bool> nullable = this.SelectedItem?.CanPause();
    return nullable.HasValue && nullable.GetValueOrDefault();
  }

  [MethodOptions(Category = "CanDelete")]
  private void Delete()
  {
    // Captured once, so the strategy named in the confirmation is the one deleted.
    StrategyViewModel selectedItem = this.SelectedItem;
    if (DialogExtensions3.ShowConfiguredMessageBox(this, BRARIVIA.Localization.Strings.RemoveStrategyMessage.Put(selectedItem.Name), BRARIVIA.Localization.Strings.Strategies, MessageBoxButton.YesNo,
          MessageBoxImage.Question, nameof (StrategiesListViewModel)) != MessageBoxResult.Yes) {
      return;
    }

    // Reached only when the user answers Yes; any other result leaves the strategy in place.
    selectedItem.Delete();
  }

  public StrategyViewModel SelectedItem
  {
    get => selectedItem;
    set
    {
      // Skips the change notification when the same item is set again.
      if (EqualityComparer<StrategyViewModel>.Default.Equals(selectedItem, value)) {
        return;
      }

      selectedItem = value;
      RaisePropertyChanged("SelectedItem");
    }
  }

  /// <summary>
  /// Each command is created on first access; the true argument makes DevExpress requery CanExecute
  /// through WPF's CommandManager.
  /// </summary>
  public DelegateCommand StartCommand => startCommand ??= new DelegateCommand(Start, CanStart, true);

  public DelegateCommand StopCommand => stopCommand ??= new DelegateCommand(Stop, CanStop, true);

  public DelegateCommand SettingsCommand => settingsCommand ??= new DelegateCommand(OpenSettings, CanOpenSettings, true);

  public DelegateCommand DeleteCommand => deleteCommand ??= new DelegateCommand(Delete, CanDelete, true);

  private StrategyViewModel CreateStrategyViewModel(IStrategy vm)
  {
    // An ATM strategy gets an ATM view model; every other strategy gets a chart adapter.
    return vm is IATMStrategy ? new AtmStrategyViewModel(atmStrategyCollection) : new ChartStrategyAdapter(chartStrategyManager);
  }
}
