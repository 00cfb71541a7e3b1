/*
 * Maps one funding-trade JSON array onto a Snapshot record by fixed position. Slot 0 is the trade
 * id, slot 1 the symbol, and slots 2 to 7 fill the remaining fields in order.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingTrades
{
    class ConverterSnapshot : RecordConverter<Snapshot>
    {
        public override object CreateRecord(JArray array)
        {
            // Slot 0 uses a non-nullable long cast, so a JSON null there throws and no record is
            // built. The nullable casts on slots 2, 3, 6 and 7 yield null instead.
            var item = new Snapshot
            {
                Id = (long)array[0],
                Symbol = (string)array[1],
                MtsCreate = (long?)array[2],
                OfferId = (long?)array[3],
                Amount = ReadNullableDecimal(array, 4),
                Rate = ReadNullableDecimal(array, 5),
                Period = (int?)array[6],
                Maker = (int?)array[7]
            };
            return item;
        }
    }
}
