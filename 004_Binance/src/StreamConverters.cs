using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRARIVIA.Binance.SystemMessages;
using BRARIVIA.Binance.WebSocket.Model;

/// <summary>
/// Readers of the single streams' payloads, one per payload type.
/// </summary>
internal sealed class TradeConverter : ChannelMessageConverter<TradeData>
{
    public TradeConverter() : base(MessageChannelTypes.Trade)
    {
    }
}

internal sealed class BookTickerConverter : ChannelMessageConverter<BookTickerData>
{
    public BookTickerConverter() : base(MessageChannelTypes.BookTicker)
    {
    }
}

internal sealed class MarkPriceConverter : ChannelMessageConverter<MarkData>
{
    public MarkPriceConverter() : base(MessageChannelTypes.MarkPrice)
    {
    }
}

/// <summary>
/// Reader of the depth stream's payload (the name is the one DepthStreamHandler uses).
/// </summary>
internal sealed class bm : ChannelMessageConverter<DepthData>
{
    public bm() : base(MessageChannelTypes.Depth)
    {
    }
}

/// <summary>
/// Reads the levels of one book side, sent as [price, quantity] arrays, for example
/// [["100.5","2"]] gives one level of price 100.5 and quantity 2; reading only.
/// </summary>
internal sealed class DepthDeltaConverter : JsonConverter
{
    public override bool CanWrite => false;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        return JArray.Load(reader)
            .Select(level => new DepthTradeData
            {
                Price = level[0].ToObject<decimal>(),
                Quantity = level[1].ToObject<decimal>()
            })
            .ToList();
    }

    public override bool CanConvert(Type objectType) => objectType == typeof(List<DepthTradeData>);
}
