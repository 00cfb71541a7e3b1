/*
 * Keeps volume candles for one contract through the shared depth storage base. The batch size is
 * set by the caller and not fixed.
 */
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Serialization;

sealed class VolumeCandleStorage(
	Contract contract,
	IDataStorage storage,
	IByteSerializer<VolumeCandle> serializer,
	IDataStorageKeyCreator keyCreator,
	string instanceId,
	int serializationThreshold
) : DepthStorageBase<VolumeCandle>(contract, storage, serializer, keyCreator, instanceId)
{
	private readonly int serializationThreshold = serializationThreshold;
	/// <summary>
	/// The threshold given to the constructor becomes the batch size the base class reads.
	/// </summary>
	protected override int GetBatchSize() => this.serializationThreshold;
}
