/*
 * Hands out per-contract storages, each fetched or created by GetOrCreateStorage under a storage
 * name. Trades, depth, IEntity records and daily volume use fixed names, while big trades and
 * volume candles use keys built by their callers.
 */
using System;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage.MetaData;

namespace BRARIVIA.Core.Storage;

public partial class StorageProvider
{
	// The storage names of the kinds whose key does not depend on a filter or time frame.
	private const string TradeKey = "Trade";
	private const string MarketDepthKey = "MarketDepth";
	private const string EntityKey = "Entity";
	private const string DailyVolumeKey = "DailyVolume";

	public IEntityStorage<Trade> GetTradeStorage(Contract contract)
	{
		// A null contract throws here, before GetOrCreateStorage is reached; the other public
		// getters check the same way.
		if (contract is null)
			throw new ArgumentNullException(nameof(contract));

		return GetOrCreateStorage<Trade>(contract, TradeKey, GetTradesStorage);
	}

	public IEntityStorage<MarketDepth> GetMarketDepthStorage(Contract contract)
	{
		if (contract is null)
			throw new ArgumentNullException(nameof(contract));

		return GetOrCreateStorage<MarketDepth>(contract, MarketDepthKey, GetMarketDepthStorage);
	}

	public IEntityStorage<IEntity> GetEntityStorage(Contract contract)
	{
		if (contract is null)
			throw new ArgumentNullException(nameof(contract));

		return GetOrCreateStorage<IEntity>(contract, EntityKey, GetCommonStorage);
	}

	public IDailyVolumeStorage GetDailyVolumeStorage(Contract contract)
	{
		if (contract is null)
			throw new ArgumentNullException(nameof(contract));

		// The storage made for this name must implement IDailyVolumeStorage, or the cast throws
		// InvalidCastException.
		return (IDailyVolumeStorage)GetOrCreateStorage<decimal>(contract, DailyVolumeKey, GetAllPricesStorage);
	}

	/// <summary>
	/// Takes a key built by the caller and, unlike the public getters, does not check the contract
	/// for null.
	/// </summary>
	private IEntityStorage<BigTrade> GetOrCreateBigTradeStorage(Contract contract, string key)
		=> GetOrCreateStorage<BigTrade>(contract, key, GetBigTradesStorage);

	/// <summary>
	/// <paramref name="maxSize"/> is how many candles the storage writes in one batch.
	/// </summary>
	private IEntityStorage<VolumeCandle> GetVolumeCandleStorage(Contract contract, string key, int maxSize)
		=> GetOrCreateStorage<VolumeCandle>(contract, key, (c, k) => new VolumeCandleStorage(
			c,
			DataStorage,
			SerializerFactory.CreateSerializer<VolumeCandle>(),
			KeyCreator,
			k,
			maxSize
		));
}
