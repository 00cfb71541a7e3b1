using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Serialization;

/// <summary>
/// Entity storage kept by date in a data storage; the subclass sets how many entities are written
/// in one batch.
/// </summary>
internal abstract class DepthStorageBase<T> : SerializedStorage<T>, IEntityStorage<T>
	where T : IEntity
{
	protected DepthStorageBase(Contract contract, IDataStorage dataStorage, IByteSerializer<T> serializer, IDataStorageKeyCreator keyCreator, string storageName)
		: base(contract, dataStorage, serializer, keyCreator, storageName)
	{
	}
}
