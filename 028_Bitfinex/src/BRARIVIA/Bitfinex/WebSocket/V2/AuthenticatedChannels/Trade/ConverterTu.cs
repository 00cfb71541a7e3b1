/*
 * Maps a positional array onto UpdateTu with the same first nine slots as ConverterTe, then adds
 * the fee from slot 9 and its currency from slot 10. Slots 7 and 9 use nullable casts, so they may
 * be null.
 */
using Newtonsoft.Json.Linq;
using BRARIVIA.Bitfinex.SharedApi;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Trade;

internal class ConverterTu : RecordConverter<UpdateTu>
{
	public override object CreateRecord(JArray array)
	{
		// Expects at least eleven elements; the time cast throws on null.
		var response = new UpdateTu
		{
			Id = (long) array[0],
			Symbol = (string) array[1],
			MtsCreate = (long) array[2],
			OrderId = (long) array[3],
			ExecAmount = (decimal) array[4],
			ExecPrice = (decimal) array[5],
			OrderType = (string) array[6],
			OrderPrice = (decimal?) array[7],
			Maker = BitfinexExtensions.ToNullableBool(array[8]),
			Fee = (decimal?) array[9],
			FeeCurrency = (string) array[10]
		};

		return response;
	}
}
