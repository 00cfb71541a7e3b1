/*
 * Keeps one VolumeSelectorViewModel panel per currency for the selected contract, tracks which
 * panel is current, and mirrors the chosen volume, currency, preset index and settings onto the
 * VolumeSelectorButton it was given. Preset settings come either from this object's own flat
 * Settings array (local mode) or from the shared VolumeSelectorViewModel2 provider, and edits flow
 * back to whichever source is active. Volume edits made in the current panel return through its
 * PropertyChanged event, which updates Volume, the title and the selected preset index. Changes to
 * the currency collection add, remove or rebuild panels, and hot keys are pushed to every panel.
 * Dispose must be called to drop the subscription to the shared provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using Contract = BRARIVIA.Core.Models.Contract;
using Security = OBVENO.DataFeedsCore.Security;

internal sealed class VolumeSelectorViewModel3 : ViewModelBase, IDisposable
{
    #region Public and private fields, properties, constructor

    /// <summary>
    /// Receives every user-facing change (volume, currency, index, local mode, local settings) so
    /// the button reflects this view model's state.
    /// </summary>
    private readonly VolumeSelectorButton _info;
    /// <summary>
    /// Passed to each new panel and used for currency conversion of the volume title.
    /// </summary>
    private readonly IDataFeedSession _trader;
    /// <summary>
    /// Shared settings source used when UseLocalSettings is false; its ValueChanged event reloads
    /// matching panels.
    /// </summary>
    private readonly VolumeSelectorViewModel2 _settingsProvider;

    private CurrencyInfo? _selectedCurrencyValue;
    private decimal? _volume;

    /// <summary>
    /// Currency collection given to SetCurrencySource; kept so its CollectionChanged handler can be
    /// detached when the source is replaced.
    /// </summary>
    private IEnumerable<CurrencyInfo>? _selectedCurrencies;
    private Security? _selectedSecurity;
    private Contract? _selectedContract;

    private HeaderLocation _tabHeaderLocation;

    private VolumeSelectorViewModel? _currentVolumes;
    private IVolumeHotKeys? _hotKeysManager;
    private HotKeyData[]? _hotKeys;
    private int? _selectedIndex;
    /// <summary>
    /// Flat list of presets for every instrument and currency in local mode; GetLocalSettings
    /// groups it by instrument key.
    /// </summary>
    private VolumeSelectorItemSettings[]? _settings;
    private bool _isSupportConvertCurrency;

    private bool _useLocalSettings;
    private string _currentVolumeTitle;
    private bool _isEnabled;

    private string _title = Strings.NotAvailableValue;

    /// <summary>
    /// Holds one panel per currency; Title and CurrentVolumeTitle show the not-available text while
    /// it is empty.
    /// </summary>
    private readonly ObservableCollection<VolumeSelectorViewModel> _currenciesSource = [];

    /// <summary>
    /// Names of the hot key manager properties whose change rebuilds HotKeys; any other property
    /// change of the manager is ignored.
    /// </summary>
    private static readonly HashSet<string> VolumeHotKeyNames =
    [
        nameof(IVolumeHotKeys.Volume1),
        nameof(IVolumeHotKeys.Volume2),
        nameof(IVolumeHotKeys.Volume3),
        nameof(IVolumeHotKeys.Volume4),
        nameof(IVolumeHotKeys.Volume5)
    ];

    private static HashSet<string> HotKeyPropertyNames => VolumeHotKeyNames;

    /// <summary>
    /// Selected currency for the humans
    /// </summary>
    public CurrencyInfo? SelectedCurrency
    {
        get => _selectedCurrencyValue;
        set => SetValue(ref _selectedCurrencyValue, value, OnSelectedCurrencyChanged);
    }

    /// <summary>
    /// Selected volume for the humans
    /// </summary>
    public decimal? Volume
    {
        get => _volume;
        set => SetValue(ref _volume, value, OnVolumeChanged);
    }

    private void OnVolumeChanged()
    {
        // A null volume is stored on the button as 0. Writing the volume into the current panel
        // raises its Volume change, which comes back through OnCurrentVolumesPropertyChanged; the
        // loop stops there because SetValue does nothing when the value is unchanged.
        _info.Volume = Volume ?? 0;
        if (_currentVolumes is not null)
            _currentVolumes.Volume = Volume;
        UpdateTitle();
    }

    /// <summary>
    /// All control currency list
    /// </summary>
    public ObservableCollection<VolumeSelectorViewModel> CurrenciesSource => _currenciesSource;

    /// <summary>
    /// Selected <see cref="Security"/> by user
    /// </summary>
    public Security? SelectedSecurity
    {
        get => _selectedSecurity;
        set => SetValue(ref _selectedSecurity, value, OnSecurityChanged);
    }

    public Contract? SelectedContract
    {
        get => _selectedContract;
        set => SetValue(ref _selectedContract, value, OnContractChanged);
    }

    /// <summary>
    /// Title for Panel
    /// </summary>
    public string Title
    {
        get => _title;
        set => SetValue(ref _title, value);
    }

    /// <summary>
    /// Back TabHeaderLocation 
    /// </summary>
    public HeaderLocation TabHeaderLocation
    {
        get => _tabHeaderLocation;
        set => SetValue(ref _tabHeaderLocation, value);
    }

    public VolumeSelectorViewModel? CurrentVolumes
    {
        get => _currentVolumes;
        set
        {
            // Before switching panels, the old one is unsubscribed and its edit flags are reset,
            // so only the current panel can push Volume and Settings changes here.
            if (value == _currentVolumes) return;
            if (_currentVolumes is not null)
            {
                _currentVolumes.PropertyChanged -= OnCurrentVolumesPropertyChanged;
                _currentVolumes.ResetEditFlags();
            }

            _currentVolumes = value;

            if (_currentVolumes is not null)
                _currentVolumes.PropertyChanged += OnCurrentVolumesPropertyChanged;

            RaisePropertyChanged(nameof(CurrentVolumes));
            // Raised after the swap so the preset index is recomputed against the new panel's
            // presets.
            OnCurrentVolumesChanged();
        }
    }

    /// <summary>
    /// HotKeyService
    /// </summary>
    public IVolumeHotKeys? HotKeysManager
    {
        get => _hotKeysManager;
        set
        {
            // Moves the PropertyChanged subscription to the new manager; a null manager makes
            // UpdateHotKeys fall back to the D1 to D5 defaults.
            if (value == _hotKeysManager) return;
            if (_hotKeysManager is not null)
                _hotKeysManager.PropertyChanged -= OnSettingsPropertyChanged;

            _hotKeysManager = value;

            if (_hotKeysManager is not null)
                _hotKeysManager.PropertyChanged += OnSettingsPropertyChanged;

            RaisePropertyChanged(nameof(HotKeysManager));
            UpdateHotKeys();
        }
    }

    public HotKeyData[]? HotKeys
    {
        get => _hotKeys;
        set => SetValue(ref _hotKeys, value, OnHotkeyChanged);
    }

    /// <summary>
    /// Volume index for hotkey
    /// </summary>
    public int? SelectedIndex
    {
        get => _selectedIndex;
        set => SetValue(ref _selectedIndex, value, () =>
                                                   {
                                                       // The index is mirrored to the button, and the
                                                       // matching preset is marked selected only when it is
                                                       // non-null and within the current panel's preset
                                                       // count; for example, index 3 with three presets
                                                       // marks nothing.
                                                       _info.SelectedIndex = SelectedIndex;

                                                       ObservableCollection<VolumeEditorViewModel> volumeItemViewModels =
                                                           _currentVolumes?.VolumesSource ?? [];
                                                       if (SelectedIndex is not null and >= 0 &&
                                                           SelectedIndex.Value < volumeItemViewModels.Count)
                                                           volumeItemViewModels[SelectedIndex.Value].IsSelected = true;
                                                   });
    }
    
    public VolumeSelectorItemSettings[]? Settings
    {
        get => _settings;
        set => SetValue(ref _settings, value, OnDataChanged);
    }

    public bool IsSupportConvertCurrency
    {
        get => _isSupportConvertCurrency;
        set => SetValue(ref _isSupportConvertCurrency, value);
    }

    public bool UseLocalSettings
    {
        get => _useLocalSettings;
        set => SetValue(ref _useLocalSettings, value, () => 
        {
            // Switching modes reloads every panel from the newly active source and reselects the
            // preset that matches Volume.
            _info.UseLocalSettings = UseLocalSettings;
            ReloadSettings();
        });
    }

    public string CurrentVolumeTitle
    {
        get => _currentVolumeTitle;
        set => SetValue(ref _currentVolumeTitle, value);
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => SetValue(ref _isEnabled, value);
    }
    /// <summary>
    /// Initializing and save the volume selector data item class.
    /// </summary>
    /// <param name="info">Data item object.</param>
    /// <param name="trader">Link class for making orders.</param>
    /// <param name="settingsProvider">Shared volume settings source.</param>
    /// <exception cref="ArgumentNullException">One of the arguments is null.</exception>
    public VolumeSelectorViewModel3(VolumeSelectorButton info, IDataFeedSession trader, VolumeSelectorViewModel2 settingsProvider)
    {
        // Each dependency is required; a null argument throws before any event subscription is
        // made.
        _info = info ?? throw new ArgumentNullException(nameof(info));
        _trader = trader ?? throw new ArgumentNullException(nameof(trader));
        _settingsProvider = settingsProvider ?? throw new ArgumentNullException(nameof(settingsProvider));
        _settingsProvider.ValueChanged += OnSettingsProviderValueChanged;

        // An initial panel for the default currency is created, so a current panel exists before
        // SetCurrencySource is first called.
        VolumeSelectorViewModel volumeItem =
            CreateVolumeSelector(ContractExtensions.WithDefaultCurrency(SelectedCurrency, SelectedContract, true));

        CurrenciesSource.Add(volumeItem);

        CurrentVolumes = volumeItem;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Sets the currencies shown as panels and follows their changes.
    /// </summary>
    public void SetCurrencySource(IEnumerable<CurrencyInfo>? currencies)
    {
        // The handler is detached from the previous source only when that source raised collection
        // events.
        if (_selectedCurrencies is INotifyCollectionChanged oldSource)
            oldSource.CollectionChanged -= OnSentCollectionChanged;

        // A null argument is replaced by a single-item list holding the default currency, so there
        // is always at least one panel afterwards.
        IEnumerable<CurrencyInfo> source = currencies
            ?? new[] { ContractExtensions.WithDefaultCurrency(SelectedCurrency, SelectedContract, true) };
        _selectedCurrencies = source;

        if (_selectedCurrencies is INotifyCollectionChanged newSource)
            newSource.CollectionChanged += OnSentCollectionChanged;

        // Tab headers are shown only when more than one currency has a non-blank code.
        TabHeaderLocation = GetTabLocation(_selectedCurrencies);
        // Panels are rebuilt from scratch; CurrentVolumes moves to the panel of the selected
        // currency, or to the first panel when nothing is selected.
        CurrenciesSource.Clear();
        CreatePanels(source);
        CurrentVolumes = SelectedCurrency == null
            ? CurrenciesSource.FirstOrDefault()
            : CurrenciesSource.FirstOrDefault(a => a.Currency == SelectedCurrency);
    }

    public void ReleaseCurrentVolumes() => _currentVolumes?.ResetEditFlags();

    public void RefreshCurrentVolumes() => _currentVolumes?.ConvertAllCurrencies();

    #endregion

    #region Private methods

    /// <summary>
    /// Conversion is supported only when a security is selected and it has currencies; clearing the
    /// security turns it off.
    /// </summary>
    private void OnSecurityChanged() =>
        IsSupportConvertCurrency = SelectedSecurity is { } security && ResourceHelpers.HasCurrencies(security);

    /// <summary>
    /// Copies the current conversion flag, hot keys and contract into the new panel and links it
    /// back to this view model.
    /// </summary>
    private VolumeSelectorViewModel CreateVolumeSelector(CurrencyInfo selectedCurrency)
    {
        bool isSupportConvertCurrency = IsSupportConvertCurrency;
        return new VolumeSelectorViewModel(isSupportConvertCurrency, _trader, SelectedSecurity!, selectedCurrency)
               {
                   HotKeys = HotKeys,
                   Contract = SelectedContract
               }
            .SetParentViewModel(this);
    }
    /// <summary>
    /// Counts non-blank currency codes, so USD and EUR give 2 and Top, while USD and an empty code
    /// give 1 and None.
    /// </summary>
    private HeaderLocation GetTabLocation(IEnumerable<CurrencyInfo> d) => d.Count(c => !string.IsNullOrWhiteSpace(c.Currency))
        > 1
            ? HeaderLocation.Top
            : HeaderLocation.None;

    /// <summary>
    /// The sender is the collection passed to SetCurrencySource. Only Add, Remove and Reset change
    /// panels; any other action just refreshes the tab location, title and enabled state below.
    /// </summary>
    private void OnSentCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        var collection = (ICollection<CurrencyInfo>)sender!;
        TabHeaderLocation = GetTabLocation(collection);

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                AddCurrency(e.NewItems!.OfType<CurrencyInfo>());
                break;
            case NotifyCollectionChangedAction.Remove:
                RemoveCurrency(e.OldItems!.OfType<CurrencyInfo>());
                break;
            case NotifyCollectionChangedAction.Reset:
                ResetCurrency(collection);
                break;
        }
        
        UpdateTitle();
        // The selector is enabled only while at least one panel exists.
        IsEnabled = CurrenciesSource.Count > 0;
    }

    private void CreatePanels(IEnumerable<CurrencyInfo> currencies)
    {
        // In local mode, presets are looked up by instrument key from the grouped Settings. When
        // no entry matches, the panel keeps the presets it was built with. In shared mode, the
        // provider is asked instead, and a null answer loads an empty list.
        Dictionary<CurrencyPair, VolumeSelectorItemSettings[]> localSettings =
            UseLocalSettings ? GetLocalSettings() : new Dictionary<CurrencyPair, VolumeSelectorItemSettings[]>();

        foreach (CurrencyInfo currency in currencies)
        {
            VolumeSelectorViewModel newPanel = CreateVolumeSelector(currency);

            if (UseLocalSettings && localSettings.TryGetValue(
                    ContractExtensions.ToInstrumentKey(SelectedContract, newPanel.Currency), out var volumes))
            {
                newPanel.LoadSettings(volumes);
            }
            else
            {
                if (!UseLocalSettings)
                    newPanel.LoadSettings(_settingsProvider[SelectedContract, newPanel.Currency] ?? []);
            }
            CurrenciesSource.Add(newPanel);
        }
    }

    private void ResetCurrency(IEnumerable<CurrencyInfo> currencies)
    {
        // The selection is captured before the rebuild so the new current panel can be matched to
        // the same currency.
        CurrencyInfo? currency = SelectedCurrency;

        CurrenciesSource.Clear();
        CreatePanels(currencies);

        CurrentVolumes = currency == null
            ? CurrenciesSource.FirstOrDefault()
            : CurrenciesSource.FirstOrDefault(a => a.Currency == currency);
    }

    private void RemoveCurrency(IEnumerable<CurrencyInfo> currencies)
    {
        foreach (CurrencyInfo currency in currencies)
        {
            // Panels are matched by currency equality; a currency that has no panel is skipped.
            VolumeSelectorViewModel? panel = CurrenciesSource.FirstOrDefault(a => a.Currency == currency);
            if (panel is null)
                continue;
            CurrenciesSource.Remove(panel);
            // Removing the current panel clears CurrentVolumes, which detaches it and resets its
            // edit flags.
            if (panel == _currentVolumes)
                CurrentVolumes = null;
        }
    }

    private void AddCurrency(IEnumerable<CurrencyInfo> currencies)
    {
        CreatePanels(currencies);
    }

    private void UpdateTitle()
    {
        if (_currenciesSource.Count == 0)
        {
            Title = Strings.NotAvailableValue;
            return;
        }

        // Update the main title item bar
        bool isCrypto = SelectedContract?.IsCrypto() ?? false;
        CurrencyInfo displayCurrency = ContractExtensions.WithDefaultCurrency(SelectedCurrency, SelectedContract, !isCrypto);
        var volumeTitle = new Money(displayCurrency, Volume ?? 0);
        Title = $"{volumeTitle}";
    }

    /// <summary>
    /// Builds the current-volume caption from the selected or default currency and Volume, where a
    /// null volume counts as 0.
    /// </summary>
    public void UpdateCurrentVolumeTitle()
    {
        if (_currenciesSource.Count == 0)
        {
            CurrentVolumeTitle = Strings.NotAvailableValue;
            return;
        }

        CurrencyInfo currency = ContractExtensions.WithDefaultCurrency(SelectedCurrency, SelectedContract, true);
        var vm = new Money(currency, Volume ?? 0);

        // Without conversion support, only the volume is shown, such as "100 USD".
        if (!IsSupportConvertCurrency)
        {
            CurrentVolumeTitle = $"{vm}";
            return;
        }

        // With conversion, the caption becomes the volume followed by " ≈ " and the converted
        // amount. When conversion fails, the previous caption is left unchanged.
        if (ContractExtensions.TryConvertCurrency(_trader, SelectedSecurity!, vm, out Money result))
        {
            CurrentVolumeTitle = $"{vm}" +
                                 $" ≈ {result}";
        }
    }

    private void OnSelectedCurrencyChanged()
    {
        _info.SelectedCurrency = SelectedCurrency;

        // Without a selected currency, the first panel's currency is used; with no panels, the
        // lookup below yields null and CurrentVolumes is cleared.
        CurrencyInfo? foundedCurrency = SelectedCurrency ?? CurrenciesSource.FirstOrDefault()?.Currency ?? default;
        CurrentVolumes = CurrenciesSource.FirstOrDefault(a => a.Currency == foundedCurrency);
        UpdateTitle();
    }

    /// <summary>
    /// Every panel receives the same hot key array, so presets in all currencies answer the same
    /// keys.
    /// </summary>
    private void OnHotkeyChanged()
    {
        foreach (VolumeSelectorViewModel vm in CurrenciesSource)
            vm.HotKeys = HotKeys;
    }

    private void OnSettingsPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (!HotKeyPropertyNames.Contains(e.PropertyName!))
            return;

        UpdateHotKeys();
    }
    
    private void UpdateHotKeys()
    {
        // A new array is always assigned, so OnHotkeyChanged runs even when the key values are
        // equal. Each slot takes the manager's key or, with no manager, the digit key 1 to 5.
        HotKeys =
        [
            HotKeysManager is not null ? HotKeysManager.Volume1 : new HotKeyData { Keys = [Key.D1] },
            HotKeysManager is not null ? HotKeysManager.Volume2 : new HotKeyData { Keys = [Key.D2] },
            HotKeysManager is not null ? HotKeysManager.Volume3 : new HotKeyData { Keys = [Key.D3] },
            HotKeysManager is not null ? HotKeysManager.Volume4 : new HotKeyData { Keys = [Key.D4] },
            HotKeysManager is not null ? HotKeysManager.Volume5 : new HotKeyData { Keys = [Key.D5] },
        ];
    }

    private void OnCurrentVolumesPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only the current panel is subscribed, so the sender is always that panel.
        var design = (VolumeSelectorViewModel)sender!;

        switch (e.PropertyName)
        {
            case nameof(VolumeSelectorViewModel.Volume):
                Volume = design.Volume;
                // After a volume edit, the preset index is recomputed; a volume that matches no
                // preset sets it to null.
                SelectedIndex = GetCurrentVolumeIndex(CurrentVolumes);
                break;
            case nameof(VolumeSelectorViewModel.Settings):
                UpdateLocalSettings(design);
                break;
        }
    }
    
    /// <summary>
    /// Stores a panel's edited presets in the active source.
    /// </summary>
    private void UpdateLocalSettings(VolumeSelectorViewModel vm)
    {
        if (UseLocalSettings)
        {
            IDictionary<CurrencyPair, VolumeSelectorItemSettings[]> settingsList = GetLocalSettings();
            CurrencyPair dataKey = ContractExtensions.ToInstrumentKey(SelectedContract, vm.Currency);
            settingsList[dataKey] = vm.Settings ?? [];
            // The field is written directly instead of through Settings, so OnDataChanged does not
            // reload the panels from the list just rebuilt; the button still receives the
            // flattened list.
            _settings = [.. settingsList.SelectMany(a => a.Value)];
            _info.Settings = _settings;
        }
        else
        {
            // The handler is detached around the write so the provider's own ValueChanged does not
            // reload the panel that produced the change.
            _settingsProvider.ValueChanged -= OnSettingsProviderValueChanged;
            _settingsProvider[SelectedContract, vm.Currency] = vm.Settings;
            _settingsProvider.ValueChanged += OnSettingsProviderValueChanged;
        }
    }

    private void OnSelectedIndexChanged()
    {
        _info.SelectedIndex = SelectedIndex;

        ObservableCollection<VolumeEditorViewModel> volumeItemViewModels = CurrentVolumes?.VolumesSource ?? [];

        if (SelectedIndex is null || SelectedIndex.Value < 0 || SelectedIndex.Value >= volumeItemViewModels.Count)
            return;

        volumeItemViewModels[SelectedIndex.Value].IsSelected = true;
    }

    /// <summary>
    /// Runs after each panel switch: the index is matched to the new panel's presets and its
    /// currency conversions are refreshed.
    /// </summary>
    private void OnCurrentVolumesChanged()
    {
        SelectedIndex = GetCurrentVolumeIndex(CurrentVolumes);
        _currentVolumes?.ConvertAllCurrencies();
    }

    /// <summary>
    /// Returns the first preset whose volume equals Volume. For example, with presets 10, 50 and
    /// 100, a volume of 50 gives 1, and a volume of 75 gives null.
    /// </summary>
    private int? GetCurrentVolumeIndex(VolumeSelectorViewModel? currentVolumes)
    {
        int? result = null;
        ObservableCollection<VolumeEditorViewModel>? volumeItemViewModels = currentVolumes?.VolumesSource;
        if (volumeItemViewModels is null)
            return result;

        for (int index = 0; index < volumeItemViewModels.Count; index++)
        {
            if (volumeItemViewModels[index].Volume == Volume)
                return index;
        }

        return result;
    }

    /// <summary>
    /// Groups the flat list by instrument code and currency. For example, two USD entries and one
    /// EUR entry for the same instrument give two keys holding two and one items; a null Settings
    /// gives an empty dictionary.
    /// </summary>
    private Dictionary<CurrencyPair, VolumeSelectorItemSettings[]> GetLocalSettings()
    {
        return Settings
                   ?.GroupBy(c => new CurrencyPair(c.InstrumentCode, c.Currency))
                   .ToDictionary(c => c.Key, c => c.ToArray())
            ?? [];
    }
    
    /// <summary>
    /// In shared mode the local list is only stored; panels are not reloaded from it.
    /// </summary>
    private void OnDataChanged()
    {
        if (!UseLocalSettings)
            return;
        OnDataChangedForce();
    }
    
    /// <summary>
    /// Panels without a matching key keep their current presets.
    /// </summary>
    private void OnDataChangedForce()
    {
        Dictionary<CurrencyPair, VolumeSelectorItemSettings[]> localSettings = GetLocalSettings();
        foreach (VolumeSelectorViewModel vm in CurrenciesSource)
        {
            CurrencyPair dataKey = ContractExtensions.ToInstrumentKey(SelectedContract, vm.Currency);
            if (!localSettings.TryGetValue(dataKey, out VolumeSelectorItemSettings[]? volumes))
                continue;
            vm.LoadSettings(volumes);
        }
    }

    /// <summary>
    /// In shared mode, every panel is reloaded from the provider, with missing entries loading an
    /// empty list.
    /// </summary>
    private void ReloadSettings()
    {
        if (UseLocalSettings)
        {
            OnDataChangedForce();
        }
        else
        {
            foreach (VolumeSelectorViewModel vm in CurrenciesSource)
                vm.LoadSettings(_settingsProvider[SelectedContract, vm.Currency] ?? []);
        }

        ObservableCollection<VolumeEditorViewModel>? volumeItemViewModels = _currentVolumes?.VolumesSource;
        if (volumeItemViewModels is null)
            return;

        // After reloading, the first preset equal to Volume is marked and indexed. When none
        // matches, SelectedIndex keeps its previous value.
        for (int index = 0; index < volumeItemViewModels.Count; index++)
        {
            VolumeEditorViewModel item = volumeItemViewModels[index];
            if (item.Volume != Volume)
                continue;

            item.IsSelected = true;
            SelectedIndex = index;
            return;
        }
    }

    private void OnUseLocalSettingsChanged()
    {
        _info.UseLocalSettings = UseLocalSettings;
        ReloadSettings();
    }

    /// <summary>
    /// Clearing the security also clears IsSupportConvertCurrency through OnSecurityChanged. Crypto
    /// contracts disable the selector. Settings are reloaded because every instrument key includes
    /// the contract.
    /// </summary>
    private void OnContractChanged()
    {
        SelectedSecurity = null;
        IsEnabled = !SelectedContract.IsCrypto();
        foreach (VolumeSelectorViewModel volSel in CurrenciesSource)
        {
            volSel.Contract = SelectedContract;
        }
        ReloadSettings();
    }

    /// <summary>
    /// Ignored in local mode; otherwise only panels whose instrument key equals the event's source
    /// are reloaded, with null settings loading an empty list.
    /// </summary>
    private void OnSettingsProviderValueChanged(object? sender, VolumeSelectorEventArgs e)
    {
        if (UseLocalSettings)
            return;

        foreach (VolumeSelectorViewModel vm in CurrenciesSource)
        {
            if (ContractExtensions.ToInstrumentKey(SelectedContract, vm.Currency) != e.GetSource())
                continue;
            vm.LoadSettings(e.Settings ?? []);
        }
    }

    /// <summary>
    /// Detaches from the shared provider so it no longer calls into this instance.
    /// </summary>
    public void Dispose()
    {
        _settingsProvider.ValueChanged -= OnSettingsProviderValueChanged;
    }

    #endregion
}
