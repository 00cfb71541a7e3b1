/*
 * Maps a positional array onto a position Snapshot in slot order zero to nine. Symbol, status and
 * amount use direct casts, while slots three to nine go through ReadNullableDecimal or a nullable
 * int cast.
 */
using Newtonsoft.Json.Linq;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Positions;

internal class ConverterSnapshot : RecordConverter<Snapshot>
{
	public override object CreateRecord(JArray array)
	{
		var snapShot = new Snapshot
		{
			Symbol = (string) array[0],
			Status = (string) array[1],
			Amount = (decimal) array[2],
			BasePrice = ReadNullableDecimal(array, 3),
			MarginFunding = ReadNullableDecimal(array, 4),
			MarginFundingType = (int?) array[5],
			ProfitLoss = ReadNullableDecimal(array, 6),
			ProfitLossPercentage = ReadNullableDecimal(array, 7),
			LiquidationPrice = ReadNullableDecimal(array, 8),
			Leverage = ReadNullableDecimal(array, 9)
		};

		return snapShot;
	}
}
