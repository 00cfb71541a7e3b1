using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Models;

/// <summary>
/// Stores big trades in batches of a fixed size.
/// </summary>
sealed class BigTradeStorage(Contract contract, IByteSerializer<BigTrade> serializer) : DepthStorageBase<BigTrade>(contract, serializer)
{
	protected override int GetBatchSize() => 1000;
}
