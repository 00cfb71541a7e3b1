/*
 * Shows one row view model per stored connector's settings and rebuilds the whole list whenever
 * the settings collection reports an addition or removal. Each row shares the collection,
 * connector manager and usage service, with this view model set as its parent. The Add command
 * resolves the dialog service only when it runs and opens the connector type selector.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core;
using BRARIVIA.SystemStatistics.Amplitude;

/// <summary>
/// The connections list (DialogExtensions2.ShowConnectionsList): a row per stored connector's
/// settings, rebuilt when settings are added or removed; Add opens the connector type selector.
/// </summary>
internal sealed class ConnectionSettingsViewModel : ViewModelBase
{
    private readonly IConnectorSettingsCollection _settingsCollection;
    private readonly IConnectorManager _connectorManager;
    private readonly IAmplitudeService _amplitudeService;
    private ObservableCollection<ConnectorViewModel> _itemsSource;

    public ConnectionSettingsViewModel(IConnectorSettingsCollection settingsCollection, IConnectorManager connectorManager, IAmplitudeService amplitudeService)
    {
        _settingsCollection = settingsCollection ?? throw new ArgumentNullException(nameof(settingsCollection));
        _connectorManager = connectorManager ?? throw new ArgumentNullException(nameof(connectorManager));
        _amplitudeService = amplitudeService ?? throw new ArgumentNullException(nameof(amplitudeService));

        AddCommand = new DelegateCommand(() => DialogExtensions2.ShowConnectorTypeSelector(GetService<IDialogService>(), this, null));
        // Both handlers ignore which settings changed and rebuild everything, so the rows' own
        // state is not kept across an add or remove.
        _settingsCollection.AddSettingsAddedHandler(_ => ReloadSettings());
        _settingsCollection.AddSettingsRemovedHandler(_ => ReloadSettings());
        ReloadSettings();
    }

    public Action<ConnectionSettingsViewModel> OnShowed { get; set; }

    public ObservableCollection<ConnectorViewModel> ItemsSource
    {
        get => _itemsSource;
        private set => SetValue(ref _itemsSource, value);
    }

    public ICommand AddCommand { get; }

    public void ReloadSettings()
    {
        // A fresh collection is assigned rather than the old one edited, so the change is raised
        // once and bound views take the new list whole.
        ItemsSource = new ObservableCollection<ConnectorViewModel>(_settingsCollection.Settings.Select(settings =>
            new ConnectorViewModel(settings, _settingsCollection, _connectorManager, _amplitudeService).SetParentViewModel(this)));
    }
}
