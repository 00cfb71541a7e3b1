/*
 * Keeps big trades for one contract through the shared depth storage base, with a batch size of
 * one thousand.
 */
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Models;

sealed class BigTradeStorage(Contract contract, IDataStorage storage, IByteSerializer<BigTrade> serializer, IDataStorageKeyCreator keyCreator, string instanceId)
	: DepthStorageBase<BigTrade>(contract, storage, serializer, keyCreator, instanceId)
{
	/// <summary>
	/// The base class reads this to decide how many big trades make up one batch.
	/// </summary>
	protected override int GetBatchSize() => 1000;
}
