/*
 * Wraps another storage provider, caching one storage object per contract and time-frame pair and
 * sending deletions through a queue. Entity storages from the inner provider are wrapped in
 * CachingStorage instances that share this object's queue and log under it. Metadata storages are
 * cached exactly as the inner provider returns them. Delete only enqueues a DeleteQueueItem. When
 * the queue hands that item back to this processor, its dates and predicate are forwarded to the
 * inner provider.
 */
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage.MetaData;
using System;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Queue;

namespace BRARIVIA.Core.Storage
{
    public sealed partial class CachedStorageProvider : QueueContainer, IStorageProvider, ILoggerSource, IQueueProcessor
    {
        /// <summary>
        /// Entity and metadata storages share this one dictionary and the same (contract, time
        /// frame) key shape. Each getter casts whatever entry is stored under its key.
        /// </summary>
        private readonly SyncDictionary<(Contract, string), IStorage> _cache = new SyncDictionary<(Contract, string), IStorage>();
        private readonly IStorageProvider _storageProvider;

        public CachedStorageProvider(IStorageProvider storageProvider, IQueue queue)
            : base(queue)
        {
            if (storageProvider == null)
                throw new ArgumentNullException(nameof(storageProvider));

            _storageProvider = storageProvider;
            // The wrapped provider logs under this object.
            _storageProvider.SetParentLoggerSource(this);
            LoggerName = nameof(CachedStorageProvider);
        }

        /// <summary>
        /// canDelete is checked here on the caller's side because the real deletion only happens
        /// when the queued item is processed. The dates are passed on unchecked.
        /// </summary>
        public void Delete(DateTime fromDate, DateTime toDate, Func<DataStorage.DataStorageKey, bool> canDelete)
        {
            if (canDelete == null)
                throw new ArgumentNullException(nameof(canDelete));

            Queue.Process(this, new DeleteQueueItem(fromDate, toDate, canDelete));
        }

        private IEntityStorage<T> GetOrCreateGenericStorage<T>(Contract contract, string timeFrame, Func<Contract, string, IEntityStorage<T>> create)
            where T : IEntity
        {
            // The factory gets the key tuple: Item1 is the contract and Item2 the time frame. The
            // new storage is built around the inner storage that create returns.
            return (IEntityStorage<T>)_cache.GetOrAdd((contract, timeFrame), _ =>
            {
                var newStorage = new CachingStorage<T>(Queue, create(_.Item1, _.Item2));
                newStorage.SetParentLoggerSource(this);
                return newStorage;
            });
        }

        private IMetaDataStorage<T> GetOrCreateGenericMetaDataStorage<T>(Contract contract, string timeFrame, Func<Contract, IMetaDataStorage<T>> create)
        {
            // The time frame is part of the key, but the factory only receives the contract. The
            // result is not wrapped in CachingStorage.
            return (IMetaDataStorage<T>)_cache.GetOrAdd((contract, timeFrame), ss => create(ss.Item1));
        }

        /// <summary>
        /// A zero timeout goes with ProcessHeartbeat throwing NotSupportedException: this processor
        /// only handles queued items.
        /// </summary>
        System.TimeSpan IQueueProcessor.HeartbeatTimeout => TimeSpan.Zero;

        void IQueueProcessor.Process(IQueueItem item)
        {
            // In the shown code, Delete is the only place that enqueues work, so every item is a
            // DeleteQueueItem. Any other type would throw InvalidCastException.
            var deleteItem = (DeleteQueueItem)item;
            _storageProvider.Delete(deleteItem.GetFromDate(), deleteItem.GetToDate(), deleteItem.GetCanDelete());
        }

        void IQueueProcessor.ProcessHeartbeat() => throw new NotSupportedException();

        /// <summary>
        /// The timeFrame parameter exists only to fit the factory signature. Only the volume candle
        /// factory forwards it.
        /// </summary>
        private IEntityStorage<Trade> CreateTradeStorage(Contract contract, string timeFrame) => _storageProvider.GetTradeStorage(contract);

        private IEntityStorage<MarketDepth> CreateMarketDepthStorage(Contract contract, string timeFrame) => _storageProvider.GetMarketDepthStorage(contract);

        private IEntityStorage<IEntity> CreateEntityStorage(Contract contract, string timeFrame) => _storageProvider.GetEntityStorage(contract);

        private IEntityStorage<VolumeCandle> CreateVolumeCandleStorage(Contract contract, string timeFrame) => _storageProvider.GetVolumeCandleStorage(contract, timeFrame);

        /// <summary>
        /// Keyed only by contract, which matches the metadata factory's signature.
        /// </summary>
        private IMetaDataStorage<decimal> CreateDailyVolumeStorage(Contract contract) => _storageProvider.GetDailyVolumeStorage(contract);

        /// <summary>
        /// Carries a Delete call's arguments through the queue without changing them.
        /// </summary>
        private sealed class DeleteQueueItem : IQueueItem
        {
            private readonly DateTime _fromDateTime;
            private readonly DateTime _toDateTime;
            private readonly Func<DataStorage.DataStorageKey, bool> _canDelete;

            public DeleteQueueItem(DateTime fromDateTime, DateTime toDateTime, Func<DataStorage.DataStorageKey, bool> canDelete)
            {
                _fromDateTime = fromDateTime;
                _toDateTime = toDateTime;
                _canDelete = canDelete;
            }

            public DateTime GetFromDate() => _fromDateTime;

            public DateTime GetToDate() => _toDateTime;

            public Func<DataStorage.DataStorageKey, bool> GetCanDelete() => _canDelete;
        }
    }
}
