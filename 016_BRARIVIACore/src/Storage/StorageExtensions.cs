using System.Runtime.InteropServices;

using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Messages;
using BRARIVIA.Core.Storage.Serialization;

namespace BRARIVIA.Core.Storage;

/// <summary>
/// <see cref="IStorage"/> and related extensions.
/// </summary>
public static class StorageExtensions
{
	/// <summary>
	/// Shared scratch buffer for UnWrap; every call writes into this one instance from offset 0.
	/// </summary>
	private static readonly DirectBuffer _tempDirectBuffer = new(new byte[1024]);

	/// <summary>
	/// Load data for the specified search criteria.
	/// </summary>
	/// <typeparam name="T">Type of data.</typeparam>
	/// <param name="storage">Data storage.</param>
	/// <param name="from">Start date. If the value equals to <see langword="null"/>, then the <see cref="DateTime.MinValue"/> will be used.</param>
	/// <param name="to">End date. If the value equals to <see langword="null"/>, then the <see cref="DateTime.MaxValue"/> will be used.</param>
	/// <returns>Data.</returns>
	public static IEnumerable<T> Load<T>(this IStorage<T> storage, DateTime? from = null, DateTime? to = null)
	{
		// Because this method is an iterator, the null check runs only when enumeration begins,
		// not at the call.
		if (storage is null)
			throw new ArgumentNullException(nameof(storage));

		// Dates are read lazily; the storage is first touched when the caller starts enumerating,
		// not when Load is called.
		foreach (var date in storage.GetDatesRange(from, to))
		{
			foreach (var item in storage.Load(date))
				yield return item;
		}
	}

	/// <summary>
	/// Delete data for the specified search criteria.
	/// </summary>
	/// <param name="storage">Data storage.</param>
	/// <param name="from">Start date. If the value equals to <see langword="null"/>, then the <see cref="DateTime.MinValue"/> will be used.</param>
	/// <param name="to">End date. If the value equals to <see langword="null"/>, then the <see cref="DateTime.MaxValue"/> will be used.</param>
	public static void Delete(this IStorage storage, DateTime? from = null, DateTime? to = null)
	{
		if (storage is null)
			throw new ArgumentNullException(nameof(storage));

		// Each matching date is deleted while storage.Dates is being enumerated through
		// GetDatesRange.
		foreach (var date in storage.GetDatesRange(from, to))
			storage.Delete(date);
	}

	/// <summary>
	/// Get range of available dates.
	/// </summary>
	/// <param name="storage">Data storage.</param>
	/// <param name="from">Start date. If the value equals to <see langword="null"/>, then the <see cref="DateTime.MinValue"/> will be used.</param>
	/// <param name="to">End date. If the value equals to <see langword="null"/>, then the <see cref="DateTime.MaxValue"/> will be used.</param>
	/// <returns>Range of dates.</returns>
	public static IEnumerable<DateTime> GetDatesRange(this IStorage storage, DateTime? from = null, DateTime? to = null)
	{
		if (storage is null)
			throw new ArgumentNullException(nameof(storage));

		return storage.Dates.GetDatesRange(from, to);
	}

	/// <summary>
	/// Get range of available dates.
	/// </summary>
	/// <param name="dates">Available dates.</param>
	/// <param name="from">Start date. If the value equals to <see langword="null"/>, then the <see cref="DateTime.MinValue"/> will be used.</param>
	/// <param name="to">End date. If the value equals to <see langword="null"/>, then the <see cref="DateTime.MaxValue"/> will be used.</param>
	/// <returns>Range of dates.</returns>
	public static IEnumerable<DateTime> GetDatesRange(this IEnumerable<DateTime> dates, DateTime? from = null, DateTime? to = null)
	{
		// Because this method is an iterator, this check is also deferred until the first
		// MoveNext.
		if (dates is null)
			throw new ArgumentNullException(nameof(dates));

		// Both bounds are truncated to midnight, so a time-of-day in from or to still includes
		// that whole day; the range is inclusive at both ends.
		var fromDate = (from ?? DateTime.MinValue).Date;
		var toDate = (to ?? DateTime.MaxValue).Date;

		foreach (var date in dates)
		{
			// The dates sequence is not assumed to be sorted, so every entry is tested and none is
			// skipped early.
			if (date < fromDate || date > toDate)
				continue;

			yield return date;
		}
	}

	/// <summary>
	/// Serialize data.
	/// </summary>
	/// <typeparam name="TItem">Type of data.</typeparam>
	/// <typeparam name="TData">Serialized data.</typeparam>
	/// <param name="serializer">Data serializer.</param>
	/// <param name="contract">Contract.</param>
	/// <param name="items">Data.</param>
	/// <returns>Serialized data.</returns>
	public static TData Serialize<TItem, TData>(this IStorageSerializer<TItem, TData> serializer, Contract contract, IEnumerable<TItem> items)
	{
		if (serializer is null)
			throw new ArgumentNullException(nameof(serializer));

		if (contract is null)
			throw new ArgumentNullException(nameof(contract));

		if (items is null)
			throw new ArgumentNullException(nameof(items));

		// A new context is created for each call, so nothing serializer-specific carries over
		// between calls; the trailing out value is discarded.
		var context = serializer.CreateContext(contract);
		return serializer.Serialize(context, items, out _);
	}

	/// <summary>
	/// Save data. Entities will be saved by date: <see cref="Trade.Time"/> or <see cref="IEntity.Time"/> <see cref="DateTime.Date"/> property.
	/// </summary>
	/// <typeparam name="T">Type of data.</typeparam>
	/// <param name="storage">Data storage.</param>
	/// <param name="items">Data.</param>
	public static void Save<T>(this IStorage<T> storage, IEnumerable<T> items)
		where T : IEntity
	{
		// typeof(T) is fixed per generic instantiation, so this dispatch picks the typed overload;
		// the casts through object are needed because IStorage<T> cannot be converted straight to
		// IStorage<Trade>.
		if (typeof(T) == typeof(Trade))
			((IStorage<Trade>)(object)storage).Save(items.Cast<Trade>());
		else if (typeof(T) == typeof(BigTrade))
			((IStorage<BigTrade>)(object)storage).Save(items.Cast<BigTrade>());
		else if (typeof(T) == typeof(VolumeCandle))
			((IStorage<VolumeCandle>)(object)storage).Save(items.Cast<VolumeCandle>());
		else
			((IStorage<IEntity>)(object)storage).Save(items.Cast<IEntity>());
	}

	/// <summary>
	/// Save data. Trades will be saved by date <see cref="Trade.Time"/> <see cref="DateTime.Date"/> property.
	/// </summary>
	/// <param name="storage">Data storage.</param>
	/// <param name="items">Data.</param>
	public static void Save(this IStorage<Trade> storage, IEnumerable<Trade> items)
	{
		if (storage is null)
			throw new ArgumentNullException(nameof(storage));

		if (items is null)
			throw new ArgumentNullException(nameof(items));

		// Items are grouped by calendar day and each day is written with a single Save call, so
		// items for one day arrive together even when the input is unordered.
		foreach (var group in items.GroupBy(i => i.Time.Date))
			storage.Save(group.Key, group, false);
	}

	/// <summary>
	/// Save data. Entities will be saved by date <see cref="IEntity.Time"/> <see cref="DateTime.Date"/> property.
	/// </summary>
	/// <param name="storage">Data storage.</param>
	/// <param name="items">Data.</param>
	public static void Save(this IStorage<IEntity> storage, IEnumerable<IEntity> items)
	{
		if (storage is null)
			throw new ArgumentNullException(nameof(storage));

		if (items is null)
			throw new ArgumentNullException(nameof(items));

		// Market depth and trades are bucketed by their own Time; any other entity type throws
		// once enumeration reaches it, which can happen after earlier day groups have already been
		// saved.
		foreach (var group in items.GroupBy(i => i.EntityType switch
		{
			EntityTypes.MarketDepth => ((MarketDepth)i).Time.Date,
			EntityTypes.Trade => ((Trade)i).Time.Date,
			_ => throw new ArgumentOutOfRangeException(nameof(items), i.EntityType, null),
		}))
		{
			storage.Save(group.Key, group, false);
		}
	}

	/// <summary>
	/// Save data. Big trades will be saved by date <see cref="BigTrade.Time"/> <see cref="DateTime.Date"/> property.
	/// </summary>
	/// <param name="storage">Data storage.</param>
	/// <param name="items">Data.</param>
	public static void Save(this IStorage<BigTrade> storage, IEnumerable<BigTrade> items)
	{
		if (storage is null)
			throw new ArgumentNullException(nameof(storage));

		if (items is null)
			throw new ArgumentNullException(nameof(items));

		foreach (var group in items.GroupBy(i => i.Time.Date))
			storage.Save(group.Key, group, false);
	}

	/// <summary>
	/// Save data. Candles will be saved by date <see cref="VolumeCandle.OpenTime"/> <see cref="DateTime.Date"/> property.
	/// </summary>
	/// <param name="storage">Data storage.</param>
	/// <param name="items">Data.</param>
	public static void Save(this IStorage<VolumeCandle> storage, IEnumerable<VolumeCandle> items)
	{
		if (storage is null)
			throw new ArgumentNullException(nameof(storage));

		if (items is null)
			throw new ArgumentNullException(nameof(items));

		// Candles are filed under the day of their OpenTime, so a candle that crosses midnight
		// goes with the day on which it opened.
		foreach (var group in items.GroupBy(i => i.OpenTime.Date))
			storage.Save(group.Key, group, false);
	}

	/// <summary>
	/// Unwrap SBE message and set all <see cref="IReadOnlyCollection{T}"/> collections with <see cref="IGroupHeaderMessage"/> to 0.
	/// </summary>
	/// <param name="message">Message to unwrap.</param>
	public static void UnWrap(this ISbeMessage message)
	{
		// Wrapping must come first so the count setters below write into the shared 1024-byte
		// buffer; they would have no buffer to write to otherwise.
		message.WrapForEncode(_tempDirectBuffer, 0);

		// Template ids not listed here are wrapped but left unchanged; each listed id must match
		// the message class it is cast to, or the cast throws InvalidCastException.
		switch (message.TemplateId)
		{
			// The _old candle templates (125, 127, 128) and the current ones (133, 134, 135) are
			// handled alike, so stored data in either layout can be reset.
			case 125:
				((VolumeCandleMessage_old)message).PriceInfosCount(0);
				break;
			case 127:
				((CoinVolumeCandleMessage_old)message).PriceInfosCount(0);
				break;
			case 128:
				((CoinOIVolumeCandleMessage_old)message).PriceInfosCount(0);
				break;
			case 110:
				((BigTradeMessage)message).EntriesCount(0);
				break;
			case 111:
				((CoinBigTradeMessage)message).EntriesCount(0);
				break;
			case 112:
				((RuBigTradeMessage)message).EntriesCount(0);
				break;
			case 113:
				((StockBigTradeMessage)message).EntriesCount(0);
				break;
			case 133:
				((VolumeCandleMessage)message).PriceInfosCount(0);
				break;
			case 134:
				((CoinVolumeCandleMessage)message).PriceInfosCount(0);
				break;
			case 135:
				((CoinOIVolumeCandleMessage)message).PriceInfosCount(0);
				break;
		}
	}

	/// <summary>
	/// Build <see cref="DataType"/> key for the specified big trade volume filter.
	/// </summary>
	/// <param name="minVolume">Min volume.</param>
	/// <param name="maxVolume">Max volume.</param>
	/// <returns>Key.</returns>
	public static string GetBigTradeStorageKey(decimal? minVolume, decimal? maxVolume)
	{
		// A filter needs both bounds or neither; one bound alone throws rather than producing an
		// ambiguous key. For example, 10 and 50 give "BigTrade_10_50".
		if (minVolume is not null && maxVolume is not null)
			return $"BigTrade_{minVolume}_{maxVolume}";
		else if (minVolume is null && maxVolume is null)
			return "BigTrade";
		else
			throw new ArgumentException($"'{minVolume}' or '{maxVolume}' is null.");
	}

	/// <summary>
	/// Build <see cref="DataType"/> key for the specified "aggressive" trade settings.
	/// </summary>
	/// <param name="luft">Luft.</param>
	/// <param name="min">Min time.</param>
	/// <param name="max">Max time.</param>
	/// <returns>Key.</returns>
	public static string GetAgressiveTradeStorageKey(int luft, TimeSpan min, TimeSpan max)
		=> $"AgressiveTrade_{luft}_{min:hh\\mm\\.ss}_{max:hh\\mm\\.ss}";

	/// <summary>
	/// Build <see cref="DataType"/> key for the specified "volume" type time-frame.
	/// </summary>
	/// <param name="timeFrame">Time-frame.</param>
	/// <returns>Key.</returns>
	public static string GetVolumeStorageKey(TimeSpan timeFrame)
		=> $"Volume_{timeFrame.TotalMinutes}";

	/// <summary>
	/// Convert subarray of an existing string to an instance of the <see cref="DataStorageKey"/> class.
	/// </summary>
	/// <param name="key">An array containing the characters.</param>
	/// <returns>Instance of the <see cref="DataStorageKey"/> class.</returns>
	public static DataStorageKey ToDataStorageKey(this string[] key)
	{
		if (key is null)
			throw new ArgumentNullException(nameof(key));

		return new DataStorageKey(key);
	}
}
