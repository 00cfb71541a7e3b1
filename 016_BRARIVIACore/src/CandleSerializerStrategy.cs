/*
 * Encodes and decodes candles as fixed-layout binary messages for per-contract storage. A context
 * block with tick size, lot size and last time is written first, and DeserializeContext reads it
 * back and sets the context's Offset just past it. Each candle is written at a caller-given
 * offset, either in a 32-bit layout for exchange instruments or a 64-bit layout for crypto.
 * Candles are read back by template id starting at context.Offset, and every read advances that
 * offset. Prices and volumes pass through the context's integer conversions both ways, so one
 * context serves a whole stream.
 */
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.Messages;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Storage.Serialization.Strategies;
using Utils.Common;

internal sealed class CandleSerializerStrategy : ISbeSerializerStrategy<Candle>
{
    public ISerializationContext CreateContext(Contract contract)
    {
        return new ContractSerializationContext(contract);
    }

    /// <summary>
    /// Reported size of the context block; it must stay in step with the fields SerializeContext
    /// writes.
    /// </summary>
    public int GetContextSize()
    {
        return 24;
    }

    /// <summary>
    /// Only a ContractSerializationContext carries the tick size, lot size and last time to write,
    /// so any other context type is rejected before the buffer is touched.
    /// </summary>
    public ISbeMessage SerializeContext(ISerializationContext context, DirectBuffer directBuffer, int offset)
    {
        if (context is not ContractSerializationContext candleContext)
        {
            throw new InvalidOperationException($"{nameof(context)} type '{context.GetTypeName()}' is not '{nameof(ContractSerializationContext)}'");
        }

        var message = context.GetMessage<CandleStorageContextMessage>();
        message.WrapForEncode(directBuffer, offset);
        message.TickSize = (double)candleContext.TickSize;
        message.LotSize = (double)candleContext.LotSize;
        message.LastTime = candleContext.LastTime.Ticks;

        return message;
    }

    /// <summary>
    /// Decodes with the message's own block length and schema version, copies the fields into a
    /// fresh context and leaves Offset pointing at the first candle after the block.
    /// </summary>
    public ISerializationContext DeserializeContext(Contract contract, DirectBuffer directBuffer, int offset)
    {
        var context = new ContractSerializationContext(contract);
        var message = context.GetMessage<CandleStorageContextMessage>();
        message.WrapForDecode(directBuffer, offset, message.BlockLength, message.SchemaVersion);

        context.TickSize = (decimal)message.TickSize;
        context.LotSize = (decimal)message.LotSize;
        context.LastTime = new DateTime(message.LastTime);
        context.Offset = offset + message.Size;

        message.UnWrap();

        return context;
    }
    /// <summary>
    /// These sizes match the block lengths the decoders pass. 52 fits the regular layout: two
    /// 8-byte times plus four prices, a volume, the tick count and three open-interest values at 4
    /// bytes each (16 + 36). 60 fits the crypto layout, which has 8-byte prices and volume and no
    /// open interest (16 + 40 + 4). Any other instrument type throws.
    /// </summary>
    public int GetMessageSize(ISerializationContext context, Candle candle)
    {
        return candle.Contract.Type switch
        {
            InstrumentTypes.UsFutures or
            InstrumentTypes.UsStocks or
            InstrumentTypes.RusFutures or
            InstrumentTypes.RusStocks or
            InstrumentTypes.EuStocks or
            InstrumentTypes.RusPerpetualFutures => 52,

            InstrumentTypes.Crypto or
            InstrumentTypes.CryptoFutures => 60,

            _ => throw new ArgumentOutOfRangeException(nameof(context.Contract.Type), context.Contract.Type, $"Value not considered."),
        };
    }
    /// <summary>
    /// This switch must pick the same layout that GetMessageSize sized, so the two switches have to
    /// change together.
    /// </summary>
    public ISbeMessage Serialize(ISerializationContext context, Candle candle, DirectBuffer directBuffer, int offset)
    {
        return candle.Contract.Type switch
        {
            InstrumentTypes.UsFutures or
            InstrumentTypes.UsStocks or
            InstrumentTypes.RusFutures or
            InstrumentTypes.RusStocks or
            InstrumentTypes.EuStocks or
            InstrumentTypes.RusPerpetualFutures => Process(context, candle, directBuffer, offset),

            InstrumentTypes.Crypto or
            InstrumentTypes.CryptoFutures => ProcessCrypto(context, candle, directBuffer, offset),

            _ => throw new ArgumentOutOfRangeException(nameof(context.Contract.Type), context.Contract.Type, $"Value not considered."),
        };
    }

    /// <summary>
    /// Writes candle.Volume, the sum of bid, ask and between volume, as a single value; open
    /// interest and its range exist only in this layout.
    /// </summary>
    private static ISbeMessage Process(ISerializationContext context, Candle candle, DirectBuffer directBuffer, int offset)
    {
        var message = context.GetMessage<CandleMessage>();
        message.WrapForEncode(directBuffer, offset);
        message.OpenTime = candle.OpenTime.Ticks;
        message.CloseTime = candle.CloseTime.Ticks;
        message.OpenPrice = context.GetUInt32Price(candle.OpenPrice);
        message.HighPrice = context.GetUInt32Price(candle.HighPrice);
        message.LowPrice = context.GetUInt32Price(candle.LowPrice);
        message.ClosePrice = context.GetUInt32Price(candle.ClosePrice);
        message.Volume = context.GetUInt32Volume(candle.Volume);
        message.Ticks = candle.Ticks;
        message.OpenInterest = context.GetUInt32Volume(candle.OpenInterest);
        message.MinOpenInterest = context.GetUInt32Volume(candle.MinOpenInterest);
        message.MaxOpenInterest = context.GetUInt32Volume(candle.MaxOpenInterest);
        return message;
    }

    /// <summary>
    /// Crypto candles store prices and volume as 64-bit integers and write no open interest, so
    /// those fields come back as zero when read.
    /// </summary>
    private static ISbeMessage ProcessCrypto(ISerializationContext context, Candle candle, DirectBuffer directBuffer, int offset)
    {
        var message = context.GetMessage<CoinCandleMessage>();
        message.WrapForEncode(directBuffer, offset);
        message.OpenTime = candle.OpenTime.Ticks;
        message.CloseTime = candle.CloseTime.Ticks;
        message.OpenPrice = context.GetUInt64Price(candle.OpenPrice);
        message.HighPrice = context.GetUInt64Price(candle.HighPrice);
        message.LowPrice = context.GetUInt64Price(candle.LowPrice);
        message.ClosePrice = context.GetUInt64Price(candle.ClosePrice);
        message.Volume = context.GetUInt64Volume(candle.Volume);
        message.Ticks = candle.Ticks;
        return message;
    }

    /// <summary>
    /// Template 120 selects the regular layout and 122 the crypto one; the choice rests only on
    /// templateId, not on the contract's instrument type.
    /// </summary>
    public Candle Deserialize(ISerializationContext context, int templateId, DirectBuffer directBuffer)
    {
        return templateId switch
        {
            120 => Process(context, directBuffer),
            122 => ProcessCrypto(context, directBuffer),

            _ => throw new ArgumentOutOfRangeException(nameof(templateId), templateId, $"Value not considered.")
        };
    }
    private static Candle Process(ISerializationContext context, DirectBuffer directBuffer)
    {
        var message = context.GetMessage<CandleMessage>();
        // Reads at context.Offset with a fixed block length of 52 and version 1, matching
        // GetMessageSize for this layout.
        message.WrapForDecode(directBuffer, context.Offset, 52, 1);

        var candle = new Candle
        {
            Contract = context.Contract,
            OpenTime = new DateTime(message.OpenTime),
            CloseTime = new DateTime(message.CloseTime),
            OpenPrice = context.GetDecimalPrice(message.OpenPrice),
            HighPrice = context.GetDecimalPrice(message.HighPrice),
            LowPrice = context.GetDecimalPrice(message.LowPrice),
            ClosePrice = context.GetDecimalPrice(message.ClosePrice),
            BetweenVolume = context.GetDecimalVolume(message.Volume),
            Ticks = message.Ticks,
            OpenInterest = context.GetDecimalVolume(message.OpenInterest),
            MinOpenInterest = context.GetDecimalVolume(message.MinOpenInterest),
            MaxOpenInterest = context.GetDecimalVolume(message.MaxOpenInterest)
        };

        // Advancing Offset by the message size lets the next Deserialize call read the following
        // candle; without it the same bytes would be decoded again.
        context.Offset += message.Size;

        message.UnWrap();

        return candle;
    }
    private static Candle ProcessCrypto(ISerializationContext context, DirectBuffer directBuffer)
    {
        var message = context.GetMessage<CoinCandleMessage>();
        // Same as the regular reader but with the 60-byte crypto block; the open-interest fields
        // keep their default of zero.
        message.WrapForDecode(directBuffer, context.Offset, 60, 1);

        var candle = new Candle
        {
            Contract = context.Contract,
            OpenTime = new DateTime(message.OpenTime),
            CloseTime = new DateTime(message.CloseTime),
            OpenPrice = context.GetDecimalPrice(message.OpenPrice),
            HighPrice = context.GetDecimalPrice(message.HighPrice),
            LowPrice = context.GetDecimalPrice(message.LowPrice),
            ClosePrice = context.GetDecimalPrice(message.ClosePrice),
            BetweenVolume = context.GetDecimalVolume(message.Volume),
            Ticks = message.Ticks
        };

        context.Offset += message.Size;

        message.UnWrap();

        return candle;
    }
}
