/*
 * Turns one positional trade array into an UpdateRaw record for the trade channel.
 */
using Newtonsoft.Json.Linq;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Trade;

internal class Converter : RecordConverter<UpdateRaw>
{
    // Format: UpdateRaw
    // [ID, MTS, AMOUNT, PRICE]
    public override object CreateRecord(JArray array)
    {
        UpdateRaw updateRaw = new UpdateRaw();
        updateRaw.Id = (long)array[0];
        updateRaw.MillisecondTimeStamp = (long)array[1];
        updateRaw.Amount = (decimal)array[2];
        updateRaw.Price = (decimal)array[3];
        return updateRaw;
    }
}
