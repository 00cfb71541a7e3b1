/*
 * Keeps a list of preset trade volume editors, each with a hotkey, and tracks which one matches
 * the chosen Volume. Selecting or editing an editor sets Volume and writes a fresh Settings array.
 * Assigning Settings, or calling LoadSettings, rebuilds the list instead. HotKeys are matched to
 * editors by position, and a Contract change moves every editor to the contract's currency. The
 * list starts with five defaults, and the Add and Delete commands keep it between 1 and 20 items.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Platform.Settings.Common;

/// <summary>
/// 交易量选择器模型视图
/// </summary>
/// <remarks>
/// 功能：管理预设交易量列表、快捷键及其设置
/// </remarks>
internal sealed class VolumeSelectorViewModel : ViewModelBase
{
    private readonly IDataFeedSession _session;
    private decimal? _volume;
    private HotKeyData[] _hotKeys;
    private VolumeSelectorItemSettings[] _settings;
    private bool _allowDelete;
    private bool _allowAdd;
    private Contract _contract;
    private CurrencyInfo _contractCurrency;
    private readonly CurrencyInfo _currency;
    private readonly bool _isSupportConvertCurrency;
    private readonly Security _security;
    private readonly IDelegateCommand _deleteVolumeCommand;
    private readonly IDelegateCommand _addVolumeCommand;
    private readonly ObservableCollection<VolumeEditorViewModel> _volumesSource = new ObservableCollection<VolumeEditorViewModel>();

    /// <summary>
    /// 初始化VolumeSelectorViewModel类的新实例
    /// </summary>
    public VolumeSelectorViewModel(bool isSupportConvertCurrency, IDataFeedSession session, Security security, CurrencyInfo currency)
    {
        if (session == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805328675));
        }

        // No contract is known yet, so the currency is derived with a null contract;
        // OnContractChanged replaces it later.
        _contractCurrency = ContractExtensions.WithDefaultCurrency(currency, null, true);
        _session = session;
        _isSupportConvertCurrency = isSupportConvertCurrency;
        _security = security;
        _currency = currency;
        _deleteVolumeCommand = new DelegateCommand<VolumeEditorViewModel>(DeleteVolume, CanDeleteVolume);
        _addVolumeCommand = new DelegateCommand(AddVolume, CanAddVolume);
        // This handler is attached before the defaults are added, so both flags are already set
        // after construction. For example, 20 items turn AllowAdd off and 1 item turns AllowDelete
        // off.
        VolumesSource.CollectionChanged += (_, _) =>
        {
            AllowDelete = VolumesSource.Count > 1;
            AllowAdd = VolumesSource.Count < 20;
        };
        CreateDefaultVolumes();
    }

    public CurrencyInfo Currency => _currency;

    public ObservableCollection<VolumeEditorViewModel> VolumesSource => _volumesSource;

    public decimal? Volume
    {
        get => _volume;
        // When the value changes, OnVolumeChanged marks every editor whose volume equals it as
        // selected.
        set => SetValue(ref _volume, value, OnVolumeChanged, EmbeddedStringLoader.Lookup(1805329795));
    }

    public HotKeyData[] HotKeys
    {
        get => _hotKeys;
        set => SetValue(ref _hotKeys, value, OnHotKeysChanged, EmbeddedStringLoader.Lookup(1805330096));
    }

    public VolumeSelectorItemSettings[] Settings
    {
        get => _settings;
        set => SetValue(ref _settings, value, OnSettingsChanged, EmbeddedStringLoader.Lookup(1805332073));
    }

    public bool AllowDelete
    {
        get => _allowDelete;
        private set => SetValue(ref _allowDelete, value);
    }

    public bool AllowAdd
    {
        get => _allowAdd;
        private set => SetValue(ref _allowAdd, value);
    }

    public bool IsSupportConvertCurrency => _isSupportConvertCurrency;

    public Security Security => _security;

    public Contract Contract
    {
        get => _contract;
        set => SetValue(ref _contract, value, OnContractChanged, EmbeddedStringLoader.Lookup(1805328655));
    }

    public IDelegateCommand DeleteVolumeCommand => _deleteVolumeCommand;

    public IDelegateCommand AddVolumeCommand => _addVolumeCommand;

    public void ResetEditFlags()
    {
        foreach (var item in VolumesSource)
        {
            item.IsEdit = false;
        }
    }

    public void ConvertAllCurrencies()
    {
        if (!IsSupportConvertCurrency)
        {
            return;
        }

        foreach (var item in VolumesSource)
        {
            item.UpdateConvertedValue();
        }
    }

    public void LoadSettings(VolumeSelectorItemSettings[] settings)
    {
        // The field is written directly, so no Settings notification is raised, but the editors
        // are still rebuilt from it.
        _settings = settings;
        OnSettingsChanged();
    }

    private void ApplyHotKeys()
    {
        // Only the shorter of the two lengths is assigned. With 3 editors and 5 hotkeys, the last
        // two hotkeys go unused, and extra editors keep their current hotkey.
        for (int i = 0; i < Math.Min(VolumesSource.Count, HotKeys?.Length ?? 0); i++)
        {
            VolumesSource[i].HotKey = HotKeys[i];
        }
    }

    private void OnHotKeysChanged()
    {
        ApplyHotKeys();
    }

    private VolumeEditorViewModel CreateVolumeEditor(CurrencyInfo currency, decimal volume, HotKeyData hotKey)
    {
        var editor = new VolumeEditorViewModel(_session, currency);
        editor.HotKey = hotKey;
        editor.Volume = volume;
        editor.Security = Security;
        editor.IsSupportConvertCurrency = IsSupportConvertCurrency;
        var result = editor.SetParentViewModel(this);
        // Each subscription must be detached when its editor leaves the list, as DeleteVolume and
        // OnSettingsChanged do.
        result.PropertyChanged += OnVolumePropertyChanged;
        return result;
    }

    private void OnVolumePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var editor = (VolumeEditorViewModel)sender;
        string propertyName = e.PropertyName;
        // The first key is the same one the Volume setter uses. That change reselects and saves,
        // the second only updates Volume for the selected editor, and the third handles edit mode.
        if (propertyName == EmbeddedStringLoader.Lookup(1805329795))
        {
            UpdateSelection(editor, true);
        }
        else if (propertyName == EmbeddedStringLoader.Lookup(1805330034))
        {
            if (editor.IsSelected)
            {
                UpdateSelection(editor, false);
            }
        }
        else if (propertyName == EmbeddedStringLoader.Lookup(1805329987))
        {
            ResetOtherEditFlags(editor);
        }
    }

    private void UpdateSelection(VolumeEditorViewModel editor, bool saveSettings)
    {
        if (editor.IsSelected)
        {
            // Assigning Volume runs OnVolumeChanged, which refreshes the selection flag of every
            // editor.
            Volume = editor.Volume;
        }

        if (saveSettings)
        {
            SaveSettings();
        }
    }

    private void ResetOtherEditFlags(VolumeEditorViewModel editor)
    {
        // Only an editor entering edit mode clears the others, so at most one is in edit mode.
        if (!editor.IsEdit)
        {
            return;
        }

        foreach (var item in VolumesSource.Where(x => x != editor))
        {
            item.IsEdit = false;
        }
    }

    private void OnVolumeChanged()
    {
        foreach (var item in VolumesSource)
        {
            // Comparison is on nullable decimals, so a null Volume selects only editors whose
            // volume is also null.
            item.IsSelected = item.Volume == Volume;
        }
    }

    private void CreateDefaultVolumes()
    {
        for (int i = 1; i <= 5; i++)
        {
            var hotKey = new HotKeyData();
            // Key.D0 + i gives the digit keys 1 to 5, and a Step of 10 gives volumes 10 to 50.
            hotKey.Keys = new[] { Key.D0 + i };
            VolumesSource.Add(CreateVolumeEditor(_contractCurrency, Currency.Step * i, hotKey));
        }
    }

    private void OnSettingsChanged()
    {
        foreach (var item in VolumesSource)
        {
            // Handlers are detached before clearing, so removed editors no longer trigger
            // selection or saving.
            item.PropertyChanged -= OnVolumePropertyChanged;
        }

        VolumesSource.Clear();
        var settings = Settings;
        // A null or empty array falls back to the five defaults.
        if (settings == null || settings.Length == 0)
        {
            CreateDefaultVolumes();
            return;
        }

        for (int i = 0; i < settings.Length; i++)
        {
            var itemSettings = settings[i];
            var hotKeys = HotKeys;
            var hotKey = hotKeys != null && i < hotKeys.Length ? hotKeys[i] : new HotKeyData();
            // A missing saved volume becomes 0.
            VolumesSource.Add(CreateVolumeEditor(_contractCurrency, itemSettings.Volume.GetValueOrDefault(), hotKey));
        }
    }

    private void SaveSettings()
    {
        // Every item gets the same currency and instrument code, taken from the selector's current
        // Currency and Contract.
        _settings = VolumesSource.Select(CreateItemSettings).ToArray();
        // Notification is raised without the setter, so OnSettingsChanged does not rebuild the
        // editors that caused the save.
        RaisePropertiesChanged(EmbeddedStringLoader.Lookup(1805332073));
    }

    private void OnContractChanged()
    {
        _contractCurrency = ContractExtensions.WithDefaultCurrency(Currency, Contract, true);
        foreach (var item in VolumesSource)
        {
            item.Currency = _contractCurrency;
            // A null volume is given as 0 in the new value.
            item.Value = new ChartPanels.Money(_contractCurrency, item.Volume ?? 0);
            item.UpdateConvertedValue();
        }
    }

    private bool CanDeleteVolume(VolumeEditorViewModel item)
    {
        return item != null && AllowDelete;
    }

    private void DeleteVolume(VolumeEditorViewModel item)
    {
        if (item == null)
        {
            return;
        }

        // After removal, ApplyHotKeys assigns HotKeys again by position. For example, deleting the
        // second of five editors leaves the remaining four with the first four hotkeys.
        VolumesSource.Remove(item);
        item.PropertyChanged -= OnVolumePropertyChanged;
        ApplyHotKeys();
        SaveSettings();
    }

    private bool CanAddVolume()
    {
        return AllowAdd;
    }

    private void AddVolume()
    {
        // The new volume is one Step above the last editor: 50 plus a step of 10 gives 60, and an
        // empty list gives one Step.
        decimal lastVolume = VolumesSource.LastOrDefault()?.Volume ?? 0m;
        var editor = CreateVolumeEditor(_contractCurrency, lastVolume + Currency.Step, new HotKeyData());
        VolumesSource.Add(editor);
        editor.UpdateConvertedValue();
        ApplyHotKeys();
        SaveSettings();
    }

    private VolumeSelectorItemSettings CreateItemSettings(VolumeEditorViewModel editor)
    {
        var settings = new VolumeSelectorItemSettings();
        settings.Currency = Currency.Currency;
        settings.InstrumentCode = ContractExtensions.GetInstrumentCode(Contract);
        settings.Volume = editor.Volume;
        return settings;
    }
}
