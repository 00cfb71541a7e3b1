/*
 * Maps one order JSON array onto an order Snapshot by fixed position. It skips slots 10, 11, 14,
 * 15, 20 to 22 and 24, and it reads Hidden from no slot.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders
{
    class ConverterSnapshot : RecordConverter<Snapshot>
    {
        public override object CreateRecord(JArray array)
        {
            // Slots 0, 6 and 16 use non-nullable casts, so a JSON null in any of them throws.
            // Flags is null when slot 12 is null or a JSON null; otherwise its integer is cast to
            // OrderFlags, so 64 gives the flag value 64.
            var item = new Snapshot
            {
                OrderId = (long)array[0],
                GroupId = (long?)array[1],
                ClientOrderId = (long?)array[2],
                Symbol = (string)array[3],
                MtsCreate = (long?)array[4],
                MtsUpdate = (long?)array[5],
                Amount = (decimal)array[6],
                AmountOriginal = (decimal?)array[7],
                Type = (string)array[8],
                TypePrev = (string)array[9],
                Flags = array[12] != null && array[12].Type != JTokenType.Null ? (OrderFlags)(int)array[12] : (OrderFlags?)null,
                OrderStatus = (string)array[13],
                Price = (decimal)array[16],
                PriceAverage = (decimal?)array[17],
                PriceTrailing = (decimal?)array[18],
                PriceAuxiliaryLimit = (decimal?)array[19],
                Notify = (string)array[23],
                PlacedId = (long?)array[25]
            };
            return item;
        }
    }
}
