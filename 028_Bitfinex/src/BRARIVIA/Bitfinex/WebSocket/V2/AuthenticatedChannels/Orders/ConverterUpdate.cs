namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders
{
    class ConverterUpdate : RecordConverter<Update>
    {
        public override object CreateRecord(Newtonsoft.Json.Linq.JArray array)
        {
            // Reads the same slots as the snapshot converter, plus slot 24 for Hidden, which the
            // snapshot does not read. Slots 0, 6 and 16 use non-nullable casts, so a JSON null
            // in any of them throws and no record is built. Slots 10, 11, 14, 15 and 20 to 22 are
            // ignored.
            var item = new Update
            {
                /// <summary>
                ///     Order ID
                /// </summary>
                OrderId = (long)array[0],

                /// <summary>
                ///     Group Order ID
                /// </summary>
                GroupId = (long?)array[1],

                /// <summary>
                ///     Client Order ID
                /// </summary>
                ClientOrderId = (long?)array[2],

                /// <summary>
                ///     Pair (tBTCUSD, …)
                /// </summary>
                Symbol = (string)array[3],

                /// <summary>
                ///     Millisecond timestamp of creation
                /// </summary>
                MtsCreate = (long?)array[4],

                /// <summary>
                ///     Millisecond timestamp of update
                /// </summary>
                MtsUpdate = (long?)array[5],

                /// <summary>
                ///     Positive means buy, negative means sell.
                /// </summary>
                Amount = (decimal)array[6],

                /// <summary>
                ///     Original amount
                /// </summary>
                AmountOriginal = (decimal?)array[7],

                /// <summary>
                ///     The type of the order: LIMIT, MARKET, STOP, TRAILING STOP, EXCHANGE MARKET, EXCHANGE LIMIT,
                ///     EXCHANGE STOP, EXCHANGE TRAILING STOP, FOK, EXCHANGE FOK.
                /// </summary>
                Type = (string)array[8],

                /// <summary>
                ///     Previous order type.
                /// </summary>
                TypePrev = (string)array[9],

                Flags = (OrderFlags?)(int?)array[12],

                /// <summary>
                ///     Order Status: `ACTIVE`, `EXECUTED @ PRICE(AMOUNT) e.g.
                ///     "EXECUTED @ 107.6(-0.2)", `PARTIALLY FILLED @ PRICE(AMOUNT)`, `INSUFFICIENT MARGIN @
                ///     PRICE(AMOUNT)`, `CANCELED`, `CANCELED was: PARTIALLY FILLED @ PRICE(AMOUNT)`,
                ///     `RSN_DUST(0.00000001)`, `RSN_PAUSE`
                /// </summary>
                Status = (string)array[13],

                /// <summary>
                ///     Price
                /// </summary>
                Price = (decimal)array[16],

                /// <summary>
                ///     Average price
                /// </summary>
                PriceAverage = (decimal?)array[17],

                /// <summary>
                ///     The trailing price
                /// </summary>
                PriceTrailing = (decimal?)array[18],

                /// <summary>
                ///     Auxiliary Limit price (for `STOP LIMIT`)
                /// </summary>
                PriceAuxiliaryLimit = (decimal?)array[19],

                /// <summary>
                ///     0 if false, 1 if true
                /// </summary>
                Notify = (string)array[23],

                /// <summary>
                ///     1 if true, 0 if false
                /// </summary>
                Hidden = (string)array[24], // 1 if true, 0 if false

                /// <summary>
                ///     If another order caused this order to be placed (OCO) this will be that other order's ID
                /// </summary>
                PlacedId = (long?)array[25] // If another order caused this order to be placed
            };

            return item;
        }
    }
}
