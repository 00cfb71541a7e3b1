/*
 * Maps a nine-element positional array onto UpdateTe. Unlike ConverterTu, creation time is
 * nullable and no fee slots are read; slot 8 becomes Maker through ToNullableBool.
 */
using Newtonsoft.Json.Linq;
using BRARIVIA.Bitfinex.SharedApi;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Trade;

internal class ConverterTe : RecordConverter<UpdateTe>
{
	public override object CreateRecord(JArray array)
	{
		var response = new UpdateTe
		{
			Id = (long) array[0],
			Symbol = (string) array[1],
			MtsCreate = (long?) array[2],
			OrderId = (long) array[3],
			ExecAmount = (decimal) array[4],
			ExecPrice = (decimal) array[5],
			OrderType = (string) array[6],
			OrderPrice = (decimal?) array[7],
			Maker = BitfinexExtensions.ToNullableBool(array[8])
		};

		return response;
	}
}
