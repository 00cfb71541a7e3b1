/*
 * A dialog view model for choosing an ATM strategy. InitializeCommand must run first: it fills
 * ItemsSource with the provider's descriptors whose kind is ATM. Choosing a SelectedItem builds a
 * strategy instance, and AddCommand and AddTemplateCommand are enabled only while that instance
 * exists. AddCommand accepts and closes the dialog. AddTemplateCommand asks for a new template
 * built from the strategy and saves it to the template store, leaving the dialog open. Callers
 * read IsAccepted after the dialog closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVENO.Strategies.ATM;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Platform.Settings.Strategies;

internal sealed class StrategyPickerViewModel : LoggerSourceViewModelBase, IWithDefaultDialogSize
{
    private readonly ITemplateStore _tradePanelSettings;
    private readonly ContractWatcher _prototypeSettingsProvider;
    private IATMStrategy _selectedStrategy;
    private ObservableCollection<StrategyDescriptor> _itemsSource;
    private StrategyDescriptor _selectedItem;
    private readonly Size _defaultSize;
    private bool _isOk;

    public StrategyPickerViewModel(ContractWatcher prototypeSettingsProvider, ITemplateStore tradePanelSettings)
    {
        if (prototypeSettingsProvider == null)
            throw new ArgumentNullException(nameof(prototypeSettingsProvider));

        if (tradePanelSettings == null)
            throw new ArgumentNullException(nameof(tradePanelSettings));

        _prototypeSettingsProvider = prototypeSettingsProvider;
        _tradePanelSettings = tradePanelSettings;
        // This fixed 590 by 530 size is returned through DefaultDialogSize.
        _defaultSize = new Size(590, 530);
        InitializeCommand = new DelegateCommand(
            () =>
            {
                var list = _prototypeSettingsProvider
                    .GetItems()
                    .Where(i => i.GetKind() == StrategyTypes.ATM);
                // Each run replaces the whole collection instead of changing it, so the binding
                // gets a property change for ItemsSource.
                ItemsSource = new ObservableCollection<StrategyDescriptor>(list);
            });

        AddCommand = new DelegateCommand(
            () =>
            {
                // IsAccepted is set before Close so that a caller that checks it after the dialog
                // shuts sees true. This command is the only place that sets it.
                IsAccepted = true; 
                this.GetService<ICurrentDialogService>().Close();
            },
            () => SelectedStrategy is not null);

        AddTemplateCommand = new DelegateCommand(
            () =>
            {
                var strategy = SelectedStrategy;
                var result = TemplateValidationExtensions.PromptNewTemplate(this.GetService<IDialogService>(), _tradePanelSettings, strategy, this);
                // Returns when the prompt is not OK or has no result. Only an OK prompt with a
                // result reaches SaveTemplate.
                if (!result.IsOk || result.Result is null)
                    return;

                var item = result.Result;
                // Only the store is updated here; the dialog stays open and the selection is kept.
                _tradePanelSettings.SaveTemplate(item);
            },
            () => SelectedStrategy is not null);
    }

    public IATMStrategy SelectedStrategy
    {
        get => _selectedStrategy;
        set => SetProperty(ref _selectedStrategy, value, () => SelectedStrategy);
    }

    public StrategyDescriptor SelectedItem
    {
        get => _selectedItem;
        // When the selection changes, the callback builds a new strategy from the descriptor. A
        // null selection gives a null strategy through ?., which disables both commands.
        set => SetProperty(ref _selectedItem, value, () => SelectedItem, () => SelectedStrategy = _selectedItem?.CreateStrategy<IATMStrategy>());
    }

    public ObservableCollection<StrategyDescriptor> ItemsSource
    {
        get => _itemsSource;
        set => SetProperty(ref _itemsSource, value, () => ItemsSource);
    }

    public Size DefaultDialogSize => _defaultSize;

    public bool IsAccepted
    {
        get => _isOk;
        // The private setter keeps outside code from marking the dialog accepted.
        private set => _isOk = value;
    }

    public ICommand InitializeCommand { get; }

    public ICommand AddCommand { get; }

    public ICommand AddTemplateCommand { get; set; }
}
