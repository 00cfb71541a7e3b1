/*
 * Specializes the depth storage base for a contract's trades, passing every constructor argument
 * through unchanged and setting only the batch size.
 */
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Models;

internal sealed class TradeStorage(Contract contract, IDataStorage storage, IByteSerializer<Trade> serializer, IDataStorageKeyCreator keyCreator, string instanceId)
	: DepthStorageBase<Trade>(contract, storage, serializer, keyCreator, instanceId)
{
	/// <summary>
	/// Trades are stored in batches of 100000.
	/// </summary>
	protected override int GetBatchSize()
	{
		return 100000;
	}
}
