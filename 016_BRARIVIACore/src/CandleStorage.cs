using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Models;

/// <summary>
/// Candles are stored in batches of 1000.
/// </summary>
sealed class CandleStorage(Contract contract, IByteSerializer<Candle> serializer) : DepthStorageBase<Candle>(contract, serializer)
{
	protected override int GetBatchSize() => 1000;
}
