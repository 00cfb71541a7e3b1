/*
 * Maps a positional array onto a position Update with the same slot layout as ConverterSnapshot:
 * slot 0 symbol, 1 status, 2 amount, 3 base price, through 9 leverage. Slot 5 is cast to a
 * nullable int.
 */
using Newtonsoft.Json.Linq;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Positions;

internal class ConverterUpdate : RecordConverter<Update>
{
	public override object CreateRecord(JArray array)
	{
		var response = new Update
		{
			Symbol = (string)array[0],
			Status = (string)array[1],
			Amount = (decimal)array[2],
			BasePrice = ReadNullableDecimal(array, 3),
			MarginFunding = ReadNullableDecimal(array, 4),
			MarginFundingType = (int?) array[5],
			ProfitLoss = ReadNullableDecimal(array, 6),
			ProfitLossPercentage = ReadNullableDecimal(array, 7),
			LiquidationPrice = ReadNullableDecimal(array, 8),
			Leverage = ReadNullableDecimal(array, 9)
		};

		return response;
	}
}
