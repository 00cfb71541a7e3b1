/*
 * Stores one T value per date. Values can be set singly or in bulk, read by date, tested for
 * presence and cleared. IsInitialized reports whether the storage is ready.
 */
namespace BRARIVIA.Core.Storage.MetaData;

using System;
using System.Collections.Generic;

public interface IMetaDataStorage<T> : IStorage
{
    bool IsInitialized { get; }

    IEnumerable<T> Values { get; }

    void SetValue(DateTime date, T value);

    void SetValues(IEnumerable<KeyValuePair<DateTime, T>> values);

    bool TryGetValue(DateTime date, out T value);

    T GetValue(DateTime date);

    bool Contains(DateTime date);

    void Clear();
}
