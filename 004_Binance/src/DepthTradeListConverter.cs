/*
 * Read-only Json.NET converter that turns a JSON array of price and quantity pairs into a
 * List<DepthTradeData>, with one entry per pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BRARIVIA.Binance.WebSocket.Model;

internal sealed class DepthTradeListConverter : JsonConverter
{
    public override bool CanWrite => false;
    
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {          
        var jArray = JArray.Load(reader);
        
        var trades = new List<DepthTradeData>();

        // Each element's first item becomes Price and its second becomes Quantity, so
        // [["0.5","2"]] yields one entry with Price 0.5 and Quantity 2. Extra items are ignored,
        // an element with fewer than two items throws, and an empty array gives an empty list.
        foreach (var jToken in jArray)
        {
            var price = jToken.ElementAt(0).ToObject<decimal>();
            var quantity = jToken.ElementAt(1).ToObject<decimal>();
            
            trades.Add(new DepthTradeData()
            {
                Price = price,
                Quantity = quantity
            });
        }

        return trades;

    }

    public override bool CanConvert(Type objectType)
    {
        throw new NotSupportedException();
    }
}
