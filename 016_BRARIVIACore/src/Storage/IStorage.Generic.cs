/*
 * A per-contract store of T items grouped by date and serialized by Serializer. Load and Save work
 * on one date's items, and Resave acts on a whole date. WithLock runs an action holding that
 * date's lock. ResetDatesCache drops the cached list of dates.
 */
namespace BRARIVIA.Core.Storage;

using System;
using System.Collections.Generic;
using Models;
using Utils.Common;
using Serialization;
using Utils.Common.Logging;

public interface IStorage<T> : IStorage, ILoggerSource
{
    IByteSerializer<T> Serializer { get; }

    IEnumerable<T> Load(DateTime date);

    ISerializationContext TryGetContext(DateTime date);

    void Save(DateTime date, T item, bool allowCompression = false);

    void Save(DateTime date, IEnumerable<T> items, bool allowCompression = false);

    void Resave(DateTime date, bool allowCompression = false);

    void WithLock(DateTime date, Action<IStorage<T>> action);

    void ResetDatesCache();
}
