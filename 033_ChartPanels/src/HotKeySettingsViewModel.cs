/*
 * Lets the user view and edit the hot keys of several hot-key groups and settles clashes between
 * groups that share a group index. The constructor files each group under its shared indexes in
 * _groups, reloads its keys, subscribes to HotKeysChanged and builds the commands. OnKeyModified
 * checks a newly entered key against the other groups that share an index and asks before
 * disabling the duplicates. The reset command collects the group's default keys that clash with
 * keys in related groups, shows a dialog and then reapplies the defaults. Dispose detaches the
 * handlers attached in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;

using Strings = BRARIVIA.Localization.Strings;
using BRARIVIA.Docking.Extensions;
using Utils.Xaml.Localization;
using Utils.Common;
using ChartPanels;
using LocalizationProvider = Utils.Xaml.Localization.LocalizationProvider;

internal sealed partial class HotKeySettingsViewModel : ViewModelBase, IWithDefaultDialogSize, IDisposable
{
    private readonly LocalizationProvider localization;
    /// <summary>
    /// Holds the group whose shared indexes contain -1; when several groups do, the last one in
    /// data wins. Every reset conflict search also looks at this group.
    /// </summary>
    private readonly IHotKeyGroup? _chartProperties;
    /// <summary>
    /// Maps each shared group index to every group declaring it, in the order of data.
    /// </summary>
    private readonly Dictionary<int, IHotKeyGroup[]> _groups = new();
    private readonly ObservableCollection<IHotKeyGroup> _itemsSource;
    private readonly Size _defaultDialogSize;

    private readonly ICommand _resetAll;
    private readonly ICommand _resetKey;
    private readonly ICommand _clearAll;
    private readonly ICommand _reset;
    private readonly ICommand _clear;

    public HotKeySettingsViewModel(IEnumerable<IHotKeyGroup> data, LocalizationProvider localization)
    {
        if (localization == null)
            throw new ArgumentNullException(nameof(localization));

        this.localization = localization;
        localization.CultureChanged += OnCultureChanged;

        _itemsSource = new ObservableCollection<IHotKeyGroup>();

        foreach (var st in data)
        {
            if (st is IGroupIndexHolder ipg)
            {
                StorePropertyGroupInGroupCollection(st, ipg);

                // A group listing -1 is still filed under -1 and its other indexes like any other
                // group.
                if (ipg.SharedGroupIndexes.Contains(-1))
                    _chartProperties = st;
            }

            // Subscribing after the reload means any HotKeysChanged raised by ReloadHotKeys here
            // does not reach OnKeyModified.
            st.ReloadHotKeys();
            st.HotKeysChanged += OnKeyModified;

            ItemsSource.Add(st);
        }

        SelectedItem = ItemsSource.FirstOrDefault();

        _defaultDialogSize = new Size(550, 450);

        _resetAll = new DelegateCommand(ExecuteResetAll, () => ItemsSource.Any());
        _resetKey = new DelegateCommand<string>(ExecuteResetKey, (_) => SelectedItem != null);
        _clearAll = new DelegateCommand(() => { foreach (var item in ItemsSource) item.ClearHotKeys(); }, () => ItemsSource.Any());
        _reset = new DelegateCommand(() =>
        {
            var selectedPropertyGroup = SelectedItem;
            if (selectedPropertyGroup == null)
                return;

            if (!TryGetHotkeysInCollections(selectedPropertyGroup, out var hotkeys))
            {
                selectedPropertyGroup.RestoreDefault();
                return;
            }

            // Cancel, or closing the dialog, leaves the selected group unchanged.
            switch (ShowResetAllDialog(selectedPropertyGroup.Title, hotkeys!))
            {
                case ResetChoice.Apply:
                    ApplyHotkeysFromCollections(selectedPropertyGroup, hotkeys!, false);
                    break;
                case ResetChoice.SkipAll:
                    ApplyHotkeysFromCollections(selectedPropertyGroup, hotkeys!, true);
                    break;
            }
        }, () => SelectedItem != null);

        _clear = new DelegateCommand(ExecuteClear, () => SelectedItem != null);
    }

    public ObservableCollection<IHotKeyGroup> ItemsSource => _itemsSource;

    public IHotKeyGroup? SelectedItem
    {
        get => GetProperty(() => SelectedItem);
        set => SetProperty(() => SelectedItem, value);
    }

    public Size DefaultDialogSize => _defaultDialogSize;

    private void OnCultureChanged()
    {
        foreach (var item in ItemsSource)
            item.ReloadHotKeys();
    }

    private void StorePropertyGroupInGroupCollection(IHotKeyGroup group, IGroupIndexHolder holder)
    {
        // Each index gets a new, longer array: index 3 holding [A] becomes [A, B] when B also
        // lists 3.
        foreach (var index in holder.SharedGroupIndexes)
            _groups[index] = AddToArray(_groups.TryGetValue(index, out var groups) ? groups : Array.Empty<IHotKeyGroup>(), group);
    }

    /// <summary>
    /// Returns an array one element longer with value at the end; callers pass Array.Empty for an
    /// index's first group.
    /// </summary>
    private static T[] AddToArray<T>(T[]? arr, T value)
    {
        Array.Resize(ref arr, arr.Length + 1);
        arr[^1] = value;
        return arr;
    }

    private void OnKeyModified(object? sender, HotKeyEventArgs e)
    {
        // A sender that is not an IGroupIndexHolder has no shared indexes, so no clash is ever
        // found for it.
        var sharedGroupIndexes = (sender as IGroupIndexHolder)?.SharedGroupIndexes ?? Array.Empty<int>();
        var current = (IHotKeyGroup)sender;

        var hotKey = e.GetSecondHotKey();
        // Empty or whitespace keys, such as a cleared binding, skip the clash check.
        if (string.IsNullOrWhiteSpace(hotKey?.ToString()))
            return;

        // Keyed by group, so a group reached through several shared indexes is listed once, with
        // its last matching key name.
        var duplicateBy = new Dictionary<IHotKeyGroup, string>();

        foreach (var item in sharedGroupIndexes)
        {
            if (!_groups.TryGetValue(item, out var source))
                continue;

            // Reference comparison leaves out the group whose key is changing.
            foreach (var vm in source.Where(x => x != current))
            {
                if (vm.TryGetHotKeyName(hotKey!.Value, out var conflictsWith))
                    duplicateBy[vm] = conflictsWith;
            }
        }

        if (duplicateBy.Count == 0)
            return;

        var result = DialogExtensions3.ShowConfiguredMessageBox(this,
            string.Format(Strings.HotKeyAlreadyUsedFormat, hotKey,
            string.Join(Environment.NewLine, duplicateBy.Select(kv => $"  * {kv.Key}, {ResourceHelpers.GetPropertyCategory(kv.Key, kv.Value)}, {ResourceHelpers.GetPropertyDisplayName(kv.Key, kv.Value)}"))), Strings.HotKeysSettingsTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, null);

        // Any answer but Yes sets e.Cancel and touches no other group; Yes disables the clashing
        // key name in each listed group.
        if (result != MessageBoxResult.Yes)
        {
            e.Cancel = true;
            return;
        }

        foreach (var kv in duplicateBy)
            kv.Key.SetHotKeyEnabled(kv.Value, false);
    }

    private bool TryGetHotkeysInCollections(IHotKeyGroup propertyGroup, out HotKeyViewModel[]? hotkeys)
    {
        if (propertyGroup is not IGroupIndexHolder ipg)
        {
            hotkeys = Array.Empty<HotKeyViewModel>();
            return false;
        }

        // _chartProperties may be null; Distinct keeps at most one null, and it is never equal to
        // propertyGroup, so the filter further down drops it explicitly.
        var viewModels = ipg.SharedGroupIndexes.SelectMany(i => _groups.TryGetValue(i, out var group) ? group : Array.Empty<IHotKeyGroup>())
            .Concat(new[] { _chartProperties })
            .Distinct()
            .ToArray();

        if (viewModels == default || viewModels.Length == 0)
        {
            hotkeys = Array.Empty<HotKeyViewModel>();
            return false;
        }

        var dataCollection = new Dictionary<HotKeyData, HotKeyViewModel>();

        // Reverses DefaultHotKeys into key → name, so a clashing key can be labelled with the name
        // it has in the selected group.
        var keysMap = new Dictionary<HotKeyData, string>();

        foreach (var item in propertyGroup.DefaultHotKeys)
        {
            var k = item.Value;
            var n = item.Key;
            keysMap[k] = n;
        }

        // Only keys of other groups that equal one of this group's defaults count. For example, a
        // default Ctrl+S named Save and another group's Export on Ctrl+S produce one
        // HotKeyViewModel for Ctrl+S and Save with one conflict item.
        foreach (var viewModel in viewModels.Where(x => x != null && x != propertyGroup))
        {
            foreach (var kv in viewModel.Keys.Where(kv => keysMap.ContainsKey(kv.Value)))
            {
                // All groups clashing on the same key share one HotKeyViewModel, so the dialog
                // lists each key once.
                if (!dataCollection.TryGetValue(kv.Value, out var data))
                {
                    data = new HotKeyViewModel(propertyGroup, kv.Value, keysMap[kv.Value]);
                    dataCollection[kv.Value] = data;
                }

                data.ConflictsSource.Add(new HotKeyItemViewModel(viewModel, kv.Key).SetParentViewModel(data));
            }
        }

        hotkeys = dataCollection.Values.ToArray();
        // False when nothing clashes, which makes the reset command restore defaults directly
        // without a dialog.
        return dataCollection.Count > 0;
    }

    private ResetChoice ShowResetAllDialog(string? groupName, IEnumerable<HotKeyViewModel> data)
    {
        var dt = new ItemsViewModel(data);

        // The command Ids map back to ResetChoice; a null result or any other Id yields Cancel.
        return this.GetService<IDialogService>().ShowDialog(new UICommand[]
        {
                new UICommand{Id = ResetChoice.SkipAll, Caption = Strings.SkipAll},
                new UICommand{Id = ResetChoice.Apply, Caption = Strings.Apply, IsDefault = true},
                new UICommand{Id = ResetChoice.Cancel, Caption = Strings.Cancel, IsCancel = true },
        }, Strings.ResetHotKeysTitle.Put(groupName ?? string.Empty),
        IoCExtension.GetViewKey(typeof(ResourceView)), dt, null, this)?.Id switch
        {
            ResetChoice choice => choice,
            _ => ResetChoice.Cancel,
        };
    }

    /// <summary>
    /// Conflict-free defaults are always set. A clashing default is not set when skipGroup is true
    /// or the user marked it Skip; otherwise each conflict item is refreshed before the default is
    /// set.
    /// </summary>
    private void ApplyHotkeysFromCollections(IHotKeyGroup propertyGroup, IEnumerable<HotKeyViewModel> hotkeys, bool skipGroup)
    {
        // Keys are unique here because TryGetHotkeysInCollections builds one HotKeyViewModel per
        // key.
        var dict = hotkeys.ToDictionary(x => x.HotKey, x => x);
        foreach (var item in propertyGroup.DefaultHotKeys)
        {
            if (dict.TryGetValue(item.Value, out var data))
            {
                if (skipGroup || data.Skip) continue;

                foreach (var vm in data.ConflictsSource)
                {
                    vm.RefreshValue();
                }
            }

            propertyGroup.SetHotKey(item.Key, item.Value, true);
        }
    }

    public ICommand ResetAllCommand => _resetAll;

    private void ExecuteResetAll()
    {
        foreach (var item in ItemsSource)
            item.RestoreDefault();
    }

    public ICommand ResetKeyCommand => _resetKey;

    private void ExecuteResetKey(string key)
    {
        SelectedItem?.RemoveHotKey(key);
    }

    public ICommand ClearAllCommand => _clearAll;

    public ICommand ResetCommand => _reset;

    public ICommand ClearCommand => _clear;


    private void ExecuteClear()
    {
        SelectedItem?.ClearHotKeys();
    }

    /// <summary>
    /// Only groups still in ItemsSource are unsubscribed.
    /// </summary>
    public void Dispose()
    {
        foreach (var item in ItemsSource)
        {
            item.HotKeysChanged -= OnKeyModified;
        }

        localization.CultureChanged -= OnCultureChanged;
    }

    /// <summary>
    /// These values serve as the dialog's command Ids in ShowResetAllDialog.
    /// </summary>
    private enum ResetChoice
    {
        Cancel,
        Apply,
        SkipAll,
    }
}
