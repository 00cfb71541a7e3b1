/*
 * Loads item records from an embedded resource and returns, for a requested culture, the invariant
 * records with that culture's records put in place of them by Id. The resource is deserialized
 * once, on first use, and grouped by culture name into a dictionary that every later call shares.
 * Each load runs on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using BRARIVIA.Attributes;
using BRARIVIA.Platform.Properties;
using Utils.Common.Serialization;

internal sealed class CultureDataLoader : ILocalizationLoader
{
    [NotNull]
    private readonly ISerializer _serializer;

    /// <summary>
    /// Коллекция данных по культуре
    /// </summary>
    [NotNull]
    private readonly Lazy<IDictionary<string, ItemRecord[]>>  _watermarks;

    /// <summary>
    /// Инициализирует новый экземпляр 
    /// </summary>
    /// <param name="serializer">Сериалайзер</param>
    public CultureDataLoader([NotNull] ISerializer serializer)
    {
        if (serializer == null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        _serializer = serializer;
        // Deferring LoadWatermarks means the resource is read only on the first
        // LoadLocalizationsAsync call, and the default Lazy mode runs that initialization once
        // even when calls come from several threads.
        _watermarks = new Lazy<IDictionary<string, ItemRecord[]>>(LoadWatermarks);
    }

    /// <summary>
    /// Выполняет загрузку данных
    /// </summary>
    [NotNull]
    private Dictionary<string, ItemRecord[]> LoadWatermarks()
    {
        var bytes = Resources.study;
        var watermarks = _serializer.Deserialize<ItemRecord[]>(bytes);
        // Grouping by Culture keeps each culture's records in their resource order.
        return watermarks
            .GroupBy(x => x.Culture)
            .ToDictionary(x => x.Key, x => x.ToArray());
    }

    /// <summary>
    /// Выполняет загрузку данных согласно указанной культуре
    /// </summary>
    /// <param name="culture">Культура</param>
    [NotNull]
    public Task<ItemRecord[]> LoadLocalizationsAsync([NotNull]CultureInfo culture, CancellationToken cancellation = default)
    {
        return Task.Run(() =>
        {
            // The invariant group sets which records come out and in what order, so a missing
            // invariant group yields an empty result for every culture.
            if (!_watermarks.Value.TryGetValue(CultureInfo.InvariantCulture.Name, out var invariant))
            {
                invariant = Array.Empty<ItemRecord>();
            }

            // An unknown culture falls back to the invariant records, which the merge below then
            // returns unchanged.
            if (!_watermarks.Value.TryGetValue(culture.Name, out var items))
            {
                items = invariant;
            }

            // ToDictionary throws if one culture holds two records with the same Id.
            var map = items.ToDictionary(x => x.Id, x => x);
           
            // Example: invariant ids A, B, C and localized ids A, C give localized A, invariant B
            // and localized C. Ids found only in the localized set are dropped, and records whose
            // IsHidden is true are removed after the swap.
            return invariant
                .Select(item =>
                {
                    if (!map.TryGetValue(item.Id, out var localizedItem))
                    {
                        return item;
                    }

                    return localizedItem;
                })
                .Where(x => x.IsHidden != true)
                .ToArray();
        }, cancellation);
    }
}
