/*
 * Stores a per-date decimal series under the "DAVO" tag with metadata enabled, as fixed 16-byte
 * records that Serialize writes and Deserialize reads back in order.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.MetaData;
using BRARIVIA.Core.Models;

internal sealed class DailyVolumeStorage : DateKeyedStorage<decimal>, IDailyVolumeStorage
{
	public DailyVolumeStorage(Contract contract, IDataStorage dataStorage, IDataStorageKeyCreator keyCreator)
		: base(contract, dataStorage, keyCreator, "DAVO")
	{
		SetHasMetaData(true);
	}

	protected override byte[] Serialize(IEnumerable<KeyValuePair<DateTime, decimal>> source)
	{
		List<byte> bytes = new List<byte>();
		foreach (KeyValuePair<DateTime, decimal> item in source)
		{
			// Record layout: 8 bytes of Ticks then the value as an 8-byte double, so two entries
			// give 32 bytes.
			bytes.AddRange(BitConverter.GetBytes(item.Key.Ticks));
			bytes.AddRange(BitConverter.GetBytes((double)item.Value));
		}

		return bytes.ToArray();
	}

	protected override IEnumerable<KeyValuePair<DateTime, decimal>> Deserialize(byte[] data)
	{
		for (int offset = 0; offset < data.Length; offset += 16)
		{
			long ticks = BitConverter.ToInt64(data, offset);
			// Kind is not stored, so dates come back as DateTimeKind.Unspecified.
			DateTime time = new DateTime(ticks);
			double value = BitConverter.ToDouble(data, offset + 8);
			yield return new KeyValuePair<DateTime, decimal>(time, (decimal)value);
		}
	}
}
