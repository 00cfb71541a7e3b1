/*
 * Holds the ValueKey items of a settings group under the ConnectorSets key. Reset loads them, and
 * each addition writes the whole set back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using Utils.Common.Settings;

internal sealed class ConnectorSetStore : IItemCollectionHandler
{
    private readonly SettingsGroup _settings;
    private readonly HashSet<ValueKey> _collection = new();

    public ConnectorSetStore(SettingsGroup settings)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public void Reset()
    {
        Init();
    }

    public void AddItem(ValueKey item)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));

        // A duplicate, as decided by ValueKey equality, throws before Save, so the stored settings
        // stay unchanged.
        if (!_collection.Add(item))
            throw new InvalidOperationException($"Item {item} is already in the set.");

        Save();
    }

    public bool Contains(ValueKey item)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));

        return _collection.Contains(item);
    }

    private void Init()
    {
        try
        {
            // With no saved value, the empty default adds nothing. A load failure is logged and
            // swallowed, keeping any items added before it.
            foreach (var item in _settings.Load<IEnumerable<ValueKey>>("ConnectorSets", Enumerable.Empty<ValueKey>, null, null))
                _collection.Add(item);
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, "Failed to load the connector sets.", e, true);
        }
    }

    private void Save()
    {
        _settings.Save("ConnectorSets", _collection);
    }
}
