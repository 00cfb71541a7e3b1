/*
 * Keeps an array of volume selector items per instrument, keyed by the CurrencyPair built from a
 * contract and currency. The indexer reads and replaces these arrays and raises ValueChanged on
 * every write. SaveSettings flattens all arrays into one list and writes it to the settings group.
 * LoadSettings reads the list back and regroups it by instrument code and currency.
 */
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Platform.Settings.Common;

internal sealed class VolumeSelectorViewModel2 : DevExpress.Mvvm.ViewModelBase
{
    private readonly Utils.Common.Settings.SettingsGroup settingsGroup;
    /// <summary>
    /// Lives in memory only; nothing reaches storage until SaveSettings is called.
    /// </summary>
    private readonly Dictionary<CurrencyPair, VolumeSelectorItemSettings[]> items = new Dictionary<CurrencyPair, VolumeSelectorItemSettings[]>();

    public VolumeSelectorViewModel2(Utils.Common.Settings.SettingsGroup settingsGroup)
    {
        if (settingsGroup is null)
        {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805328635));
        }
        this.settingsGroup = settingsGroup;
    }

    public event System.EventHandler<VolumeSelectorEventArgs> ValueChanged;

    public VolumeSelectorItemSettings[] this[BRARIVIA.Core.Models.Contract contract, CurrencyInfo currency]
    {
        get
        {
            CurrencyPair key = ContractExtensions.ToInstrumentKey(contract, currency);
            // An unknown instrument yields an empty array, not null. A null stored through the
            // setter is returned as null, though.
            if (!items.TryGetValue(key, out VolumeSelectorItemSettings[] settings))
            {
                return System.Array.Empty<VolumeSelectorItemSettings>();
            }
            return settings;
        }
        set
        {
            CurrencyPair key = ContractExtensions.ToInstrumentKey(contract, currency);
            items[key] = value;
            // The event fires on every assignment, even when the same array is stored again.
            ValueChanged?.Invoke(this, new VolumeSelectorEventArgs(key, value));
        }
    }

    public void SaveSettings()
    {
        // Null arrays add nothing. MapItem stamps each item in place with its key's code and
        // currency, so the flat list can later be regrouped.
        VolumeSelectorItemSettings[] settings = items
            .SelectMany(entry => entry.Value?.Select(item => MapItem(entry.Key, item)) ?? Enumerable.Empty<VolumeSelectorItemSettings>())
            .ToArray();
        // The same key is used by LoadSettings, so the pair round-trips.
        settingsGroup.Save<VolumeSelectorSettings>(EmbeddedStringLoader.Lookup(1805328582), new VolumeSelectorSettings
        {
            Settings = settings
        });
    }

    public void LoadSettings()
    {
        VolumeSelectorSettings settings = settingsGroup.Load<VolumeSelectorSettings>(EmbeddedStringLoader.Lookup(1805328582), () => new VolumeSelectorSettings(), (Utils.Common.Serialization.DeserializeErrorEventHandler)null, (Utils.Common.Serialization.PrepareDataEventHandler)null);
        // Clearing after the load replaces all in-memory state. If the stored Settings is null,
        // the map is left empty.
        items.Clear();
        // Items stored as A(X,USD), B(Y,USD), C(X,USD) regroup into X→[A,C] and Y→[B], keeping
        // their stored order within each key.
        IEnumerable<IGrouping<CurrencyPair, VolumeSelectorItemSettings>> groups = settings.Settings?.GroupBy(item => new CurrencyPair(item.InstrumentCode, item.Currency));
        if (groups == null)
        {
            return;
        }
        foreach (IGrouping<CurrencyPair, VolumeSelectorItemSettings> group in groups)
        {
            // Loading fills the map directly, so ValueChanged is not raised.
            items[group.Key] = group.ToArray();
        }
    }

    private static VolumeSelectorItemSettings MapItem(CurrencyPair key, VolumeSelectorItemSettings item)
    {
        item.InstrumentCode = key.GetCode();
        item.Currency = key.Currency;
        return item;
    }
}
