/*
 * Keeps candles for one contract through the shared depth storage base, using a fixed batch size
 * of one thousand items.
 */
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Models;

sealed class CandleStorage(Contract contract, IDataStorage storage, IByteSerializer<Candle> serializer, IDataStorageKeyCreator keyCreator, string instanceId)
	: DepthStorageBase<Candle>(contract, storage, serializer, keyCreator, instanceId)
{
	protected override int GetBatchSize() => 1000;
}
