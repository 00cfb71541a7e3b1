/*
 * Keeps one value of type T per calendar day for a contract in a sorted in-memory map, and mirrors
 * it to a data storage entry whose key comes from the contract and the flag. The constructor loads
 * any existing entry. Each call that changes the map updates it under a lock, drops the cached key
 * and value arrays, and then writes the whole map back. Derived classes supply the byte format
 * through Serialize and Deserialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.MetaData;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

/// <summary>
///     Хранилище доп дат для инструмента
/// </summary>
internal abstract class DateKeyedStorage<T> : BaseLoggerSource, IMetaDataStorage<T>, IStorage, ILoggerSource
{
	/// <summary>
	/// The map is sorted by date, so Dates and Values come out in ascending day order. The setters
	/// normalize keys to midnight.
	/// </summary>
	private readonly SortedDictionary<DateTime, T> _values = new SortedDictionary<DateTime, T>();
	private readonly SyncRoot _sync = new SyncRoot();
	private readonly IDataStorageKeyCreator _keyCreator;
	private readonly string _flag;
	/// <summary>
	/// These are lazily built snapshots of the keys and values. Null means stale, and ResetCache
	/// nulls both after any change so the next read rebuilds them.
	/// </summary>
	private DateTime[] _dates;
	private T[] _data;
	private readonly IDataStorage _dataStorage;
	private readonly Contract _contract;
	private bool _isInitialized;

	public IDataStorage DataStorage => _dataStorage;
	public Contract Contract => _contract;

	/// <summary>
	///     Даты по которым сохранены данные
	/// </summary>
	public IEnumerable<DateTime> Dates
	{
		get
		{
			lock (_sync)
				return _dates ?? (_dates = _values.Keys.ToArray());
		}
	}

	/// <summary>
	///     Значения
	/// </summary>
	public IEnumerable<T> Values
	{
		get
		{
			lock (_sync)
				return _data ?? (_data = _values.Values.ToArray());
		}
	}

	public bool IsInitialized => _isInitialized;
	/// <summary>
	/// When true, SaveToStorage writes an entry even if serialization yields no bytes, instead of
	/// deleting the key.
	/// </summary>
	private bool _hasMetaData;

	private void SetInitialized(bool isInitialized)
	{
		_isInitialized = isInitialized;
	}

	public bool HasMetaData()
	{
		return _hasMetaData;
	}

	public void SetHasMetaData(bool hasMetaData)
	{
		_hasMetaData = hasMetaData;
	}

	protected DateKeyedStorage(Contract contract, IDataStorage dataStorage, IDataStorageKeyCreator keyCreator, string flag)
	{
		if (contract == null)
			throw new ArgumentNullException("contract");
		if (dataStorage == null)
			throw new ArgumentNullException("dataStorage");
		if (keyCreator == null)
			throw new ArgumentNullException("keyCreator");
		if (flag == null)
			throw new ArgumentNullException("flag");

		_contract = contract;
		_dataStorage = dataStorage;
		_keyCreator = keyCreator;
		_flag = flag;
		LoggerName = $"{contract} MetaData";
		// Loading runs in the constructor, so stored values are already present before any caller
		// can read or write.
		LoadFromStorage();
	}

	/// <summary>
	///     Сохранить значение
	/// </summary>
	public void SetValue(DateTime date, T value)
	{
		lock (_sync)
		{
			// The time part is dropped, so 09:30 and 18:00 on one day share a key and the later
			// call replaces the earlier value.
			_values[date.Date] = value;
			ResetCache();
		}
		// SaveToStorage runs after the lock is released and takes the lock again only while
		// serializing.
		SaveToStorage();
	}

	/// <summary>
	///     Сохранить значения
	/// </summary>
	public void SetValues(IEnumerable<KeyValuePair<DateTime, T>> values)
	{
		lock (_sync)
		{
			foreach (var item in values)
			{
				// If the input repeats a day, the last pair for that day wins.
				_values[item.Key.Date] = item.Value;
			}

			ResetCache();
		}
		SaveToStorage();
	}

	/// <summary>
	///     Загрузить значение
	/// </summary>
	public bool TryGetValue(DateTime date, out T value)
	{
		lock (_sync)
			return _values.TryGetValue(date.Date, out value);
	}

	/// <summary>
	///     Получить значение
	/// </summary>
	public T GetValue(DateTime date)
	{
		lock (_sync)
			return _values.TryGetValue(date.Date);
	}

	/// <summary>
	///     Содержит значения
	/// </summary>
	public bool Contains(DateTime date)
	{
		lock (_sync)
			return _values.ContainsKey(date.Date);
	}

	/// <summary>
	///     Удалить
	/// </summary>
	public void Delete(DateTime date)
	{
		lock (_sync)
		{
			_values.Remove(date.Date);
			ResetCache();
		}
		SaveToStorage();
	}

	/// <summary>
	/// Очистить
	/// </summary>
	public void Clear()
	{
		ClearValues();
		SaveToStorage();
	}

	/// <summary>
	/// Прочитать с диска
	/// </summary>
	private void LoadFromStorage()
	{
		// A missing entry leaves the map empty and IsInitialized false.
		var key = _keyCreator.GetKey(Contract, _flag);
		if (!DataStorage.Exists(key))
			return;
		try
		{
			// The flag is raised before reading and dropped again in the catch if the read fails.
			SetInitialized(true);
			using (var dataEntry = DataStorage.OpenRead(key, 0))
			{
				foreach (var item in dataEntry.ReadData())
				{
					var dataBatch = Deserialize(item);
					lock (_sync)
					{
						foreach (var dayValue in dataBatch)
						{
							// Unlike the setters, Add throws on a repeated date and keeps the time
							// part. A throw here goes to the catch, which clears everything loaded
							// so far.
							_values.Add(dayValue.Key, dayValue.Value);
						}
					}
				}
			}
		}
		catch (Exception exception)
		{
			SetInitialized(false);
			ClearValues();
			LoggerHelper.LogError(this, "Error loading metadata '" + _flag + "' for contract " + Contract, exception);
		}
	}

	private void SaveToStorage()
	{
		// The storage is marked initialized even when the entry is deleted below.
		SetInitialized(true);

		var key = _keyCreator.GetKey(Contract, _flag);
		byte[] data;
		// Serializing under the lock takes a consistent snapshot, and the storage I/O then happens
		// outside the lock.
		lock (_sync)
			data = Serialize(_values);

		// Empty output with no metadata flag removes the entry instead of writing an empty one.
		if (data.Length > 0 || HasMetaData())
		{
			using (var dataEntry = _dataStorage.OpenWrite(key, 0, true, false))
			{
				// The header stays empty and the whole map is appended as one block.
				// LoadFromStorage accepts several blocks and merges them.
				dataEntry.WriteHeader(Array.Empty<byte>());
				dataEntry.AppendData(data);
			}
		}
		else
		{
			_dataStorage.Delete(key);
		}
	}

	private void ClearValues()
	{
		lock (_sync)
		{
			_values.Clear();
			ResetCache();
		}
	}

	private void ResetCache()
	{
		_dates = null;
		_data = null;
	}

	protected abstract byte[] Serialize(IEnumerable<KeyValuePair<DateTime, T>> values);

	protected abstract IEnumerable<KeyValuePair<DateTime, T>> Deserialize(byte[] data);
}
