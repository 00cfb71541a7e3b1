/*
 * Stores market depth snapshots through the depth storage base, passing every constructor argument
 * through unchanged and overriding only the batch size.
 */
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Models;

internal sealed class MarketDepthStorage(Contract contract, IDataStorage storage, IByteSerializer<MarketDepth> serializer, IDataStorageKeyCreator keyCreator, string instanceId)
	: DepthStorageBase<MarketDepth>(contract, storage, serializer, keyCreator, instanceId)
{
	/// <summary>
	/// Depth snapshots are stored in batches of 100000.
	/// </summary>
	protected override int GetBatchSize() => 100000;
}
