/*
 * One order book level parsed from JSON, with price, size, side text and identifiers. It can be
 * turned into the data feed's MarketDepth type.
 */
using System;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;

namespace BRARIVIA.Bybit.Models
{
    public class BybitDomLevel
    {
        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("side")]
        public string Side { get; set; }

        [JsonProperty("size")]
        public decimal Size { get; set; }

        public override string ToString() =>
            $"{nameof(Price)}: '{Price}', " +
            $"{nameof(Symbol)}: '{Symbol}', " +
            $"{nameof(Id)}: '{Id}', " +
            $"{nameof(Side)}: '{Side}', " +
            $"{nameof(Size)}: '{Size}'";

        /// <summary>
        /// Time is stamped with the current UTC clock at conversion and is not taken from the
        /// level. Symbol and Id are not carried over. Side must be exactly "Buy" (Bid) or "Sell"
        /// (Ask), matched case-sensitively; any other text, including null, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public MarketDepth ToMarketDepth() =>
            new MarketDepth
            {
                Time = DateTime.UtcNow,
                Price = Price,
                Volume = Size,
                Type = Side switch
                {
                    "Buy" => MarketDataType.Bid,
                    "Sell" => MarketDataType.Ask,
                    _ => throw new ArgumentOutOfRangeException(nameof(Side))
                },
            };
    }
}
