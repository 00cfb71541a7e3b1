/*
 * Maps one funding-trade JSON array onto an Update record by fixed position. It reads the same
 * slots 0 to 7, in the same order, as the snapshot converter.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingTrades
{
    class ConverterUpdate : RecordConverter<Update>
    {
        public override object CreateRecord(JArray array)
        {
            // Slot 0 uses a non-nullable long cast, so a JSON null there throws and no record is
            // built. The nullable casts on slots 2, 3, 6 and 7 yield null instead.
            var item = new Update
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
