using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage.MetaData;
using System;

namespace BRARIVIA.Core.Storage
{
    public sealed partial class CachedStorageProvider
    {
        // Each kind of storage has its own keys in the shared cache, so a (contract, key) pair is
        // always fetched as the one kind it was created as.
        private const string TradeKey = "Trade";
        private const string MarketDepthKey = "MarketDepth";
        private const string EntityKey = "Entity";
        private const string DailyVolumeKey = "DailyVolume";

        public IEntityStorage<Trade> GetTradeStorage(Contract contract)
            => GetOrCreateGenericStorage<Trade>(contract, TradeKey, CreateTradeStorage);

        public IEntityStorage<MarketDepth> GetMarketDepthStorage(Contract contract)
            => GetOrCreateGenericStorage<MarketDepth>(contract, MarketDepthKey, CreateMarketDepthStorage);

        public IEntityStorage<IEntity> GetEntityStorage(Contract contract)
            => GetOrCreateGenericStorage<IEntity>(contract, EntityKey, CreateEntityStorage);

        public IEntityStorage<BigTrade> GetBigTradeStorage(Contract contract, decimal? minVolume = default, decimal? maxVolume = default)
            => GetOrCreateGenericStorage<BigTrade>(contract, StorageExtensions.GetBigTradeStorageKey(minVolume, maxVolume),
                (c, _) => _storageProvider.GetBigTradeStorage(c, minVolume, maxVolume));

        public IEntityStorage<BigTrade> GetAgressiveTradeStorage(Contract contract, int luft, TimeSpan min, TimeSpan max)
            => GetOrCreateGenericStorage<BigTrade>(contract, StorageExtensions.GetAgressiveTradeStorageKey(luft, min, max),
                (c, _) => _storageProvider.GetAgressiveTradeStorage(c, luft, min, max));

        /// <summary>
        /// Candles of a time frame are cached under the same key as the storage provider files
        /// them, and the provider is asked for them by time frame.
        /// </summary>
        public IEntityStorage<VolumeCandle> GetVolumeCandleStorage(Contract contract, TimeSpan timeFrame)
            => GetOrCreateGenericStorage<VolumeCandle>(contract, StorageExtensions.GetVolumeStorageKey(timeFrame),
                (c, _) => _storageProvider.GetVolumeCandleStorage(c, timeFrame));

        public IEntityStorage<VolumeCandle> GetVolumeCandleStorage(Contract contract, string key)
            => GetOrCreateGenericStorage<VolumeCandle>(contract, key, CreateVolumeCandleStorage);

        public IDailyVolumeStorage GetDailyVolumeStorage(Contract contract)
            => (IDailyVolumeStorage)GetOrCreateGenericMetaDataStorage<decimal>(contract, DailyVolumeKey, CreateDailyVolumeStorage);
    }
}
