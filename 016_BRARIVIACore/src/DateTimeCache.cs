using System;
using System.Collections.Generic;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.MetaData;
using Utils.Common.Logging;

/// <summary>
/// Кеширует факты наличия торгов на заданную дату.
/// В словаре хранятся только те даты, в которые были торги
/// Ключом словаря выступает дата, значением тот же самый Datetime
/// Метод Add заполняет кеш фактом наличия торгов на эту дату
/// </summary>
internal sealed class DateTimeCache : DateKeyedStorage<DateTime>, IDatesCache, IMetaDataStorage<DateTime>, IStorage, ILoggerSource
{
    /// <summary>
    /// Stored dates earlier than this are treated as invalid and dropped on load, e.g. zero ticks
    /// (year 1).
    /// </summary>
    private readonly DateTime MinTradeDate = new(1000, 1, 1);


    public DateTimeCache(Contract contract, IDataStorage dataStorage, IDataStorageKeyCreator keyCreator, string tickerName)
        : base(contract, dataStorage, keyCreator, tickerName + ".DatesCache")
    {
    }

    public void Add(DateTime date)
    {
        // Dates already present are not written again, so each trading date appears once with
        // itself as value.
        if (!Contains(date))
            SetValue(date, date);
    }

    protected override byte[] Serialize(IEnumerable<KeyValuePair<DateTime, DateTime>> items)
    {
        var bytes = new List<byte>();
        foreach (var item in items)
        {
            // Each date takes 8 bytes of ticks in the platform's byte order; DateTimeKind is not
            // kept.
            var timeBytes = BitConverter.GetBytes(item.Key.Ticks);
            bytes.AddRange(timeBytes);
        }

        return bytes.ToArray();
    }

    protected override IEnumerable<KeyValuePair<DateTime, DateTime>> Deserialize(byte[] bytes)
    {
        // Reads back in 8-byte steps matching Serialize.
        for (var i = 0; i < bytes.Length; i += sizeof(long))
        {
            var ticks = BitConverter.ToInt64(bytes, i);
            var time = new DateTime(ticks);
            // Skipped entries are not yielded.
            if (time < MinTradeDate)
                continue;
            yield return new KeyValuePair<DateTime, DateTime>(time, time);
        }
    }
}
