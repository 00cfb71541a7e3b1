/*
 * Maps one order book array to UpdateRaw, reading price, count and amount from positions 0, 1 and
 * 2; a JSON null in any of them makes its explicit cast throw.
 */
using Newtonsoft.Json.Linq;
using BRARIVIA.Bitfinex.WebSocket.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Book
{
    internal class Converter : RecordConverter<UpdateRaw>
    {
        public override object CreateRecord(JArray array)
        {
            return new UpdateRaw
            {
                Price = (decimal)array[0],
                Count = (int)array[1],
                Amount = (decimal)array[2],
            };
        }
    }
}
