namespace BRARIVIA.Core.Storage;

using System;
using Candles;
using DataProvider;
using Models;
using MetaData;
using Utils.Common.Logging;

/// <summary>
///     Represents storage provider.
/// </summary>
public interface IStorageProvider : ILoggerSource
{
    /// <summary>
    ///     Gets <see cref="Trade" /> contract storage.
    /// </summary>
    /// <param name="contract">Instrument contract.</param>
    /// <returns>Instrument contract trades storage.</returns>
    IEntityStorage<Trade> GetTradeStorage(Contract contract);

    /// <summary>
    ///     Gets <see cref="MarketDepth" /> contract storage.
    /// </summary>
    /// <param name="contract">Instrument contract.</param>
    /// <returns>Instrument contract market depth storage.</returns>
    IEntityStorage<MarketDepth> GetMarketDepthStorage(Contract contract);

    /// <summary>
    ///     Gets <see cref="IEntity" /> contract storage.
    /// </summary>
    /// <param name="contract">Instrument contract.</param>
    /// <returns>Instrument contract trades storage.</returns>
    IEntityStorage<IEntity> GetEntityStorage(Contract contract);

    /// <summary>
    ///     Gets <see cref="BigTrade" /> contract storage.
    /// </summary>
    /// <param name="contract">Instrument contract.</param>
    /// <param name="minVolume">Min volume value.</param>
    /// <param name="maxVolume">Max volume value.</param>
    /// <returns>Instrument contract big trades storage.</returns>
    IEntityStorage<BigTrade> GetBigTradeStorage(Contract contract, decimal? minVolume = default,
        decimal? maxVolume = default);

    /// <summary>
    ///     Gets <see cref="BigTrade" /> agressive trade storage.
    /// </summary>
    /// <param name="contract">Instrument contract.</param>
    /// <param name="luft">The luft.</param>
    /// <param name="min">The minimum of luft.</param>
    /// <param name="max">The maximum of luft.</param>
    /// <returns>Instrument contract big trades storage.</returns>
    IEntityStorage<BigTrade> GetAgressiveTradeStorage(Contract contract, int luft, TimeSpan min, TimeSpan max);

    /// <summary>
    ///     Gets <see cref="VolumeCandle" /> contract storage.
    /// </summary>
    /// <param name="contract">Instrument contract.</param>
    /// <param name="timeFrame">Compressing time frame.</param>
    /// <returns>Instrument contract volume candle storage.</returns>
    IEntityStorage<VolumeCandle> GetVolumeCandleStorage(Contract contract, TimeSpan timeFrame);

    /// <summary>
    ///     Gets <see cref="VolumeCandle" /> contract storage.
    /// </summary>
    /// <param name="contract">Instrument contract.</param>
    /// <param name="key">Compressing key.</param>
    /// <returns>Instrument contract volume candle storage.</returns>
    IEntityStorage<VolumeCandle> GetVolumeCandleStorage(Contract contract, string key);

    /// <summary>
    ///     Gets <see cref="VolumeCandle" /> daily volume contract storage.
    /// </summary>
    /// <param name="contract">Instrument contract.</param>
    /// <returns>Instrument contract daily volume storage.</returns>
    IDailyVolumeStorage GetDailyVolumeStorage(Contract contract);

    /// <summary>
    ///     Deletes <see cref="IEntity" /> storages.
    /// </summary>
    /// <param name="fromDate">Begin date.</param>
    /// <param name="toDate">End date.</param>
    /// <param name="canDelete">Action for determining need to delete the storage with passed key.</param>
    void Delete(DateTime fromDate, DateTime toDate, Func<Storage.DataStorage.DataStorageKey, bool> canDelete);
}
