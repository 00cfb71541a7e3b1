/*
 * Maps one ticker array to UpdateRaw after checking its size.
 */
using Newtonsoft.Json.Linq;
using BRARIVIA.Bitfinex.WebSocket.Common;
using System;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Ticker
{
    internal class Converter : RecordConverter<UpdateRaw>
    {
        public override object CreateRecord(JArray array)
        {
            // An array whose length is not exactly 10 throws ArgumentOutOfRangeException before
            // any record is built. Of the ten elements, only positions 0 to 3 are read, as best
            // bid, bid size, best ask and ask size, each through the base ReadNullableDecimal
            // helper.
            if (array.Count != 10)
                throw new ArgumentOutOfRangeException(ResourceStrings.LookupString(106669302), ResourceStrings.LookupString(106669307));

            return new UpdateRaw
            {
                BestBid = ReadNullableDecimal(array, 0),
                BidSize = ReadNullableDecimal(array, 1),
                BestAsk = ReadNullableDecimal(array, 2),
                AskSize = ReadNullableDecimal(array, 3),
            };
        }
    }
}
