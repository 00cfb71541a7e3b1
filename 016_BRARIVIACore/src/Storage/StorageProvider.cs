/*
 * Builds and caches per-contract storages for trades, market depth, candles, big trades and daily
 * volume, all over one shared data storage, serializer factory and key creator. Each storage is
 * cached under the pair of contract and string key, so repeated requests with the same pair return
 * the same instance. Deleting a time range walks both the cached storages and the persisted key
 * tree. In the tree, keys that parse as dates mark the groups to remove, and other keys are
 * descended into.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.MetaData;
using BRARIVIA.Core.Storage.Serialization;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

namespace BRARIVIA.Core.Storage;

#nullable enable

/// <summary>
/// Хранилище OBVENO файлов для статистики.
/// </summary>
public partial class StorageProvider : BaseLoggerSource, IStorageProvider
{
	private readonly IDataStorage _dataStorage;
	private readonly IByteSerializerFactory _serializerFactory;
	private readonly IDataStorageKeyCreator _dataStorageKeyCreator;

	/// <summary>
	/// Entries are held as IStorage and cast back to the requested type. A pair must always be
	/// requested with the same storage type, or the cast throws InvalidCastException.
	/// </summary>
	private readonly SyncDictionary<
		(Contract Contract, string Key),
		IStorage
	> _storages = new();

	/// <summary>
	/// Создает экземпляр.
	/// </summary>
	public StorageProvider(
		IDataStorage dataStorage,
		IByteSerializerFactory factory,
		IDataStorageKeyCreator keyCreator
	)
	{
		if (dataStorage is null)
			throw new ArgumentNullException(nameof(dataStorage));

		if (factory is null)
			throw new ArgumentNullException(nameof(factory));

		if (keyCreator is null)
			throw new ArgumentNullException(nameof(keyCreator));

		_dataStorage = dataStorage;
		_serializerFactory = factory;
		_dataStorageKeyCreator = keyCreator;

		// The hash code keeps logger names apart between provider instances.
		LoggerName = $"{nameof(StorageProvider)}_{this.GetHashCode()}";
	}

	/// <summary>
	/// The platform's files under <paramref name="path"/>: entities in SBE with the one-byte header, keys per contract.
	/// </summary>
	public StorageProvider(string path)
		: this(new FileDataStorage(path), new SbeEntitySerializerFactory(new ShortSbeMessageWrapper()), new DataStorageKeyCreator())
	{
	}

	/// <summary>
	/// Хранилище данных.
	/// </summary>
	public IDataStorage DataStorage => _dataStorage;

	/// <summary>
	/// Фабрика сериализации.
	/// </summary>
	public IByteSerializerFactory SerializerFactory => _serializerFactory;

	/// <summary>
	/// Создатель ключей.
	/// </summary>
	public IDataStorageKeyCreator KeyCreator => _dataStorageKeyCreator;

	/// <summary>
	/// Удалить данные за промежуток времени
	/// </summary>
	/// <param name="fromDate">Локальное время (<see cref="DateTimeKind.Local"/>)</param>
	/// <param name="toDate">Локальное время (<see cref="DateTimeKind.Local"/>)</param>
	/// <param name="canDelete">Удалять найденный элемент?</param>
	public void Delete(
		DateTime fromDate,
		DateTime toDate,
		Func<DataStorageKey, bool> canDelete
	)
	{
		if (canDelete == null)
			throw new ArgumentNullException(nameof(canDelete));

		// подчищаем в кеше
		foreach (var storage in _storages.Cache)
		{
			// The predicate gets the key the key creator builds for the contract, so one predicate
			// filters both the cached storages and the persisted top-level keys below.
			var storageKey = KeyCreator.GetKey(storage.Contract);

			if (canDelete(storageKey))
				StorageExtensions.Delete(storage, fromDate, toDate);
		}

		// подчищаем в хранилище
		foreach (var storageKey in DataStorage.GetSubKeys(DataStorageKey.Empty).CastToArray())
		{
			// Each top-level sub-key becomes a one-segment key. The sub-key list was copied to an
			// array first, so groups deleted inside the loop don't change the sequence being
			// walked.
			var dataStorageKey = StorageExtensions.ToDataStorageKey(new[] { storageKey });

			if (canDelete(dataStorageKey))
				Delete(dataStorageKey, fromDate, toDate);
		}
	}

	/// <summary>
	/// Recursively deletes the date-named groups between fromDate and toDate beneath parentKey,
	/// then tidies parentKey itself.
	/// </summary>
	private void Delete(
		DataStorageKey parentKey,
		DateTime fromDate,
		DateTime toDate
	)
	{
		string[] subKeys = DataStorage.GetSubKeys(parentKey).CastToArray();

		int deletedCount = DeleteByKey(
			parentKey: parentKey,
			keys: subKeys,
			fromDate: fromDate,
			toDate: toDate
		);

		// fullDelete holds only when every sub-key was a date in range. With sub-keys d1, d2 and
		// d3 all in range, 3 == 3 and the whole parent group goes; with two of three in range,
		// only the entries directly under the parent go. Sub-keys that aren't dates never count,
		// so a parent holding any of them is never removed whole.
		if (deletedCount != 0)
			DeleteGroup(
				key: parentKey,
				fullDelete: subKeys.Length == deletedCount
			);
	}

	/// <summary>
	/// Returns how many keys parsed as in-range dates and had their group deleted. Keys that don't
	/// parse with the key creator's date format are taken as nested groups and handed back to
	/// Delete.
	/// </summary>
	private int DeleteByKey(
		DataStorageKey parentKey,
		IEnumerable<string> keys,
		DateTime fromDate,
		DateTime toDate
	)
	{
		int deletedCount = 0;

		foreach (var key in keys)
		{
			if (DateTime.TryParseExact(
				s: key, 
				format: KeyCreator.DateFormat,
				provider: CultureInfo.InvariantCulture, 
				style: DateTimeStyles.None,
				result: out var date
			))
			{
				// Both bounds are inclusive. DateTime comparison ignores Kind, so the local-time
				// bounds are compared by clock value alone.
				if (date < fromDate || date > toDate)
					continue;

				var child = parentKey.Add(key);

				deletedCount++;
				DataStorage.DeleteGroup(child);
			}
			else 
				Delete(parentKey.Add(key), fromDate, toDate);
		}

		return deletedCount;
	}

	private void DeleteGroup(DataStorageKey key, bool fullDelete)
	{
		// Without a full delete, only the entries directly under key are removed, and its child
		// groups stay.
		if (fullDelete)
			DataStorage.DeleteGroup(key);
		else
			foreach (var ключи in DataStorage.GetKeys(key).CastToArray())
				DataStorage.Delete(key.Add(ключи));
	}

	/// <summary>
	/// Хранилище для больших торгов.
	/// </summary>
	/// <param name="contract">Контракт.</param>
	/// <param name="minVolume">Минимальный объем большого торга.</param>
	/// <param name="maxVolume">Максимальный объем большого торга.</param>
	public IEntityStorage<BigTrade> GetBigTradeStorage(
		Contract contract,
		decimal? minVolume = null,
		decimal? maxVolume = null
	)
	{
		if (contract is null)
			throw new ArgumentNullException(nameof(contract));

		// The volume bounds go into the cache key, so each pair of bounds gets its own storage.
		return GetOrCreateBigTradeStorage(contract, StorageExtensions.GetBigTradeStorageKey(minVolume, maxVolume));
	}

	/// <summary>
	/// Хранилище для скоростных принтов.
	/// </summary>
	/// <param name="contract">Контракт.</param>
	/// <param name="luft">Зазор для определения волны.</param>
	/// <param name="min">Интервал мин для определения волны.</param>
	/// <param name="max">Интервал макс для определения волны.</param>
	public IEntityStorage<BigTrade> GetAgressiveTradeStorage(Contract contract, int luft, TimeSpan min, TimeSpan max)
	{
		if (contract is null)
			throw new ArgumentNullException(nameof(contract));

		// Uses the same BigTrade storage type as big trades, but its key is built from luft, min
		// and max, so the two never share a cached instance.
		return GetOrCreateBigTradeStorage(contract, StorageExtensions.GetAgressiveTradeStorageKey(luft, min, max));
	}

	/// <summary>
	/// Хранилище для объемных свечей.
	/// </summary>
	/// <param name="contract">Контракт.</param>
	/// <param name="timeFrame">Таймфрейм свечек.</param>
	public IEntityStorage<VolumeCandle> GetVolumeCandleStorage(Contract contract, TimeSpan timeFrame)
	{
		if (contract is null)
			throw new ArgumentNullException(nameof(contract));

		// For sub-hour frames the group size is the number of candles in one hour: 15 minutes
		// gives 4, since 4 × 15 = 60. Hourly, daily and any other frame, fractional minutes
		// included, get 1.
		var groupSize = timeFrame.TotalMinutes switch
		{
			1d => 60,
			5d => 12,
			10d => 6,
			15d => 4,
			30d => 2,
			60d => 1,
			1440d => 1,
			_ => 1
		};

		// groupSize fills the third argument, the slot that the key overload fills with maxSize
		// 100.
		return GetVolumeCandleStorage(
			contract,
			StorageExtensions.GetVolumeStorageKey(timeFrame),
			groupSize
		);
	}

	/// <summary>
	/// Хранилище для объемных свечей.
	/// </summary>
	/// <param name="contract">Контракт.</param>
	/// <param name="key">Ключ.</param>
	public IEntityStorage<VolumeCandle> GetVolumeCandleStorage(Contract contract, string key)
	{
		return GetVolumeCandleStorage(
			contract,
			key,
			maxSize: 100
		);
	}

	/// <summary>
	/// Получить хранилище.
	/// </summary>
	/// <param name="contract">Инструмент.</param>
	/// <param name="key">Ключ хранилища.</param>
	private IEntityStorage<T> GetOrCreateStorage<T>(
		Contract contract,
		string key,
		Func<Contract, string, IEntityStorage<T>> createStorage
	)
		where T : IEntity
	{
		// The factory runs only when the pair isn't cached yet, and the new storage takes this
		// provider as its parent logger source.
		return (IEntityStorage<T>)_storages.GetOrAdd(
			key: (contract, key),
			valueFactory: tuple =>
			{
				var storage = createStorage(tuple.Contract, tuple.Key);
				
				storage.SetParentLoggerSource(this);

				return storage;
			}
		);
	}

	/// <summary>
	/// Получить хранилище.
	/// </summary>
	/// <param name="contract">Инструмент.</param>
	private IMetaDataStorage<T> GetOrCreateStorage<T>(
		Contract contract,
		string key,
		Func<Contract, IMetaDataStorage<T>> createStorage
	)
	{
		// The factory gets only the contract; key serves just to tell cache entries apart.
		return (IMetaDataStorage<T>)_storages.GetOrAdd(
			key: (contract, key),
			valueFactory: tuple =>
			{
				var storage = createStorage(tuple.Contract);

				storage.SetParentLoggerSource(this);

				return storage;
			}
		);
	}

	/// <summary>
	/// Each builder creates a fresh storage with a serializer for its entity type; instances are
	/// reused only through the cache in GetOrCreateStorage.
	/// </summary>
	private IEntityStorage<Trade> GetTradesStorage(
		Contract contract,
		string key
	) => new TradeStorage(
		contract,
		DataStorage,
		SerializerFactory.CreateSerializer<Trade>(),
		KeyCreator,
		key
	);

	private IEntityStorage<MarketDepth> GetMarketDepthStorage(
		Contract contract,
		string key
	) => new MarketDepthStorage(
		contract,
		DataStorage,
		SerializerFactory.CreateSerializer<MarketDepth>(),
		KeyCreator,
		key
	);

	private IEntityStorage<IEntity> GetCommonStorage(
		Contract contract,
		string key
	) => new EntityPoolBase(
		contract,
		DataStorage,
		SerializerFactory.CreateSerializer<IEntity>(),
		KeyCreator,
		key
	);

	private IEntityStorage<BigTrade> GetBigTradesStorage(
		Contract contract,
		string key
	) => new BigTradeStorage(
		contract,
		DataStorage,
		SerializerFactory.CreateSerializer<BigTrade>(),
		KeyCreator,
		key
	);

	/// <summary>
	/// Получить хранилище свечей.
	/// </summary>
	private IEntityStorage<Candle> GetCandlesStorage(Contract contract, string key)
	{
		return new CandleStorage(
			contract,
			DataStorage,
			SerializerFactory.CreateSerializer<Candle>(),
			KeyCreator,
			key
		);
	}

	/// <summary>
	/// Получить хранилище для статистики.
	/// </summary>
	private IMetaDataStorage<decimal> GetAllPricesStorage(Contract contract) => new
		DailyVolumeStorage(
			contract,
			DataStorage,
			KeyCreator
		);
}
