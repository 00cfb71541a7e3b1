/*
 * Depth storage for the mixed entity kinds of one contract, serialized through an IEntity byte
 * serializer and keyed by the given key creator and instance id.
 */
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Models;

internal sealed class EntityPoolBase(Contract contract, IDataStorage storage, IByteSerializer<IEntity> serializer, IDataStorageKeyCreator keyCreator, string instanceId)
	: DepthStorageBase<IEntity>(contract, storage, serializer, keyCreator, instanceId)
{
    /// <summary>
    /// Entities are stored in batches of 100000.
    /// </summary>
    protected override int GetBatchSize()
    {
        return 100000;
    }
}
