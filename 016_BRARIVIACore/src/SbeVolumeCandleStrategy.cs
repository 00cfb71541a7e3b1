/*
 * Converts volume candles to and from SBE messages in a DirectBuffer, plus a small per-contract
 * header that is written and read before them. When writing, the contract's instrument type picks
 * the message layout, and open-interest values can switch crypto candles to a wider layout. When
 * reading, a version number picks the layout. Prices and volumes pass through the context's
 * conversion helpers, which hold tick size and lot size. DeserializeContext points the context's
 * Offset just past the header, and each Deserialize call moves Offset past the candle it decoded,
 * so candles must be read one after another in stored order.
 */
using System;
using System.Linq;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.Messages;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Storage.Serialization.Strategies;
using Utils.Common;
using Utils.Common.Collections;

/// <summary>
/// Strategy for deserializing and serializing market data.
/// </summary>
internal sealed class SbeVolumeCandleStrategy : ISbeSerializerStrategy<VolumeCandle>
{
    /// <summary>
    /// Create new serialization context for current serializer.
    /// </summary>
    /// <param name="contract">A contract to instantiate new serialization context.</param>
    public ISerializationContext CreateContext(Contract contract) => new ContractSerializationContext(contract);

    /// <summary>
    /// Get serialization context size.
    /// </summary>
    public Int32 GetContextSize() => 24;

    /// <summary>
    /// Serialize current serialization context.
    /// </summary>
    public ISbeMessage SerializeContext(ISerializationContext context, DirectBuffer buffer, Int32 offset)
    {
        // Only a ContractSerializationContext carries the tick size, lot size and last time this
        // header needs, so any other context type throws here before anything is written.
        var ctx = (context as ContractSerializationContext) ??
                  throw new InvalidOperationException($"Cannot convert {context.GetTypeName()} type to {nameof(ContractSerializationContext)}");

        // The message object comes from the context and is wrapped over the caller's buffer at the
        // given offset, so the setters below write straight into that buffer.
        var ctxMessage = context.GetMessage<CandleStorageContextMessage>();
        ctxMessage.WrapForEncode(buffer, offset);

        // Tick and lot size are decimals in memory but doubles on the wire, so a value that has no
        // exact double form comes back slightly different after DeserializeContext casts it back.
        ctxMessage.TickSize = (Double)ctx.TickSize;
        ctxMessage.LotSize = (Double)ctx.LotSize;
        // Only the raw tick count is stored, so the DateTimeKind of LastTime is not kept.
        ctxMessage.LastTime = ctx.LastTime.Ticks;

        return ctxMessage;
    }

    /// <summary>
    /// Deserialize serialization context from buffer.
    /// </summary>
    /// <param name="contract">A contract.</param>
    /// <param name="buffer">A buffer to read from.</param>
    /// <param name="offset">An offset into buffer.</param>
    public ISerializationContext DeserializeContext(Contract contract, DirectBuffer buffer, Int32 offset)
    {
        // A fresh context is built for the contract, so nothing from an earlier read of another
        // buffer carries over except what the header holds.
        var ctx = new ContractSerializationContext(contract);

        // Cannot use message layout version here because candle and candle context may have different versions.
        var ctxMessage = ctx.GetMessage<CandleStorageContextMessage>();
        // Block length and schema version come from the message type itself, not from the data, so
        // this header is always decoded with the layout this code was built with.
        ctxMessage.WrapForDecode(buffer, offset, ctxMessage.BlockLength, ctxMessage.SchemaVersion);

        ctx.TickSize = (Decimal)ctxMessage.TickSize;
        ctx.LotSize = (Decimal)ctxMessage.LotSize;
        // Rebuilding from ticks yields a DateTime of Unspecified kind, whatever kind was written.
        ctx.LastTime = new DateTime(ctxMessage.LastTime);

        // Candle reading starts where the header ends: with offset 100 and a header Size of S, the
        // first Deserialize call reads at 100 + S.
        ctx.Offset = offset + ctxMessage.Size;

        // The message is detached from the buffer before the context is handed back, since the
        // same message object is used again on later calls.
        ctxMessage.UnWrap();
        return ctx;
    }

    /// <summary>
    /// Get actual message size.
    /// </summary>
    public Int32 GetMessageSize(ISerializationContext context, VolumeCandle candle)
    {
        // The number of price levels is the only per-candle input to the size, besides the
        // instrument type and, for crypto, open interest.
        var priceInfos = candle.PriceInfos.CastToArray();

        switch (context.Contract.Type)
        {
            // These types use the layout with 32-bit prices and volumes written by
            // SerializeVolumeCandle.
            case InstrumentTypes.UsFutures:
            case InstrumentTypes.UsStocks:
            case InstrumentTypes.RusFutures:
            case InstrumentTypes.RusStocks:
            case InstrumentTypes.RusCurrency:
            case InstrumentTypes.Forex:
            case InstrumentTypes.EuStocks:
            case InstrumentTypes.RusPerpetualFutures:
                // Fixed part of 50 bytes plus 24 per price level; a candle with 3 levels needs 50
                // + 72 = 122 bytes.
                return 50 + 24 * priceInfos.Length;

            // Crypto levels take 40 bytes each; with 2 levels the size is 78 + 80 = 158 when any
            // open-interest field is nonzero, otherwise 54 + 80 = 134.
            case InstrumentTypes.Crypto:
            case InstrumentTypes.CryptoFutures:
                // Candle size depends on usage of OI.
                return IsUsingOpenInterest(candle)
                    ? 78 + 40 * priceInfos.Length
                    : 54 + 40 * priceInfos.Length;
            // Index candles hold only times and four prices and no price levels, so their size
            // does not depend on the candle.
            case InstrumentTypes.Indexes:
                return 32;
            default:
                // Any instrument type not listed above throws instead of returning a size.
                throw new ArgumentOutOfRangeException(nameof(context.Contract.Type), context.Contract.Type, $"Invalid {nameof(InstrumentTypes)}");
        }
    }

    /// <summary>
    /// Serialize candle to buffer.
    /// </summary>
    /// <param name="offset">An offset into buffer.</param>
    public ISbeMessage Serialize(ISerializationContext context, VolumeCandle candle, DirectBuffer buffer, Int32 offset)
    {
        // The type groups here and the open-interest test mirror GetMessageSize, so a change to
        // the layout choice must be made in both places or the computed size will not match what
        // is written.
        switch (context.Contract.Type)
        {
            case InstrumentTypes.UsFutures:
            case InstrumentTypes.UsStocks:
            case InstrumentTypes.RusFutures:
            case InstrumentTypes.RusStocks:
            case InstrumentTypes.RusCurrency:
            case InstrumentTypes.Forex:
            case InstrumentTypes.EuStocks:
            case InstrumentTypes.RusPerpetualFutures:
                return SerializeVolumeCandle(context, candle, buffer, offset);

            case InstrumentTypes.Crypto:
            case InstrumentTypes.CryptoFutures:
                // A crypto candle gets the open-interest layout as soon as any one of its three
                // open-interest fields is nonzero.
                return IsUsingOpenInterest(candle)
                    ? SerializeCoinOiVolumeCandle(context, candle, buffer, offset)
                    : SerializeCoinVolumeCandle(context, candle, buffer, offset);

            case InstrumentTypes.Indexes:
                // Index candles keep open, high, low and close prices but drop volumes, deltas and
                // price levels.
                return SerializeIndexCandle(context, candle, buffer, offset);
            default:
                throw new ArgumentOutOfRangeException(nameof(context.Contract.Type), context.Contract.Type, $"Invalid {nameof(InstrumentTypes)}");
        }
    }

    /// <summary>
    /// Writes the layout with 32-bit fields, used for every non-crypto, non-index instrument type.
    /// </summary>
    private static ISbeMessage SerializeVolumeCandle(ISerializationContext context, VolumeCandle candle, DirectBuffer buffer, Int32 offset)
    {
        // The message is taken from the context and wrapped over the buffer at the offset, so each
        // field set below lands directly in the buffer.
        var message = context.GetMessage<VolumeCandleMessage_old>();
        message.WrapForEncode(buffer, offset);

        message.OpenTime = candle.OpenTime.Ticks;
        message.CloseTime = candle.CloseTime.Ticks;
        // Prices pass through the context's price conversion to unsigned 32-bit integers, and
        // GetDecimalPrice converts them back on read.
        message.OpenPrice = context.GetUInt32Price(candle.OpenPrice);
        message.ClosePrice = context.GetUInt32Price(candle.ClosePrice);
        // The three open-interest fields are set only when positive; for zero or negative values
        // this method does not touch them.
        if (candle.OpenInterest > 0)
            message.OpenInterest = context.GetUInt32Volume(candle.OpenInterest);
        if (candle.MinOpenInterest > 0)
            message.MinOpenInterest = context.GetUInt32Volume(candle.MinOpenInterest);
        if (candle.MaxOpenInterest > 0)
            message.MaxOpenInterest = context.GetUInt32Volume(candle.MaxOpenInterest);
        // Deltas use the signed conversion, unlike the volumes, which use unsigned.
        message.MinDelta = context.GetInt32Volume(candle.MinDelta);
        message.MaxDelta = context.GetInt32Volume(candle.MaxDelta);

        var priceInfos = candle.PriceInfos.CastToArray();
        // The group count is fixed before any entry is written, and Next is then called once per
        // level, so the loop must visit exactly priceInfos.Length entries.
        var priceInfosGroup = message.PriceInfosCount(priceInfos.Length);

        foreach (var priceInfo in priceInfos)
        {
            var group = priceInfosGroup.Next();
            group.Price = context.GetUInt32Price(priceInfo.Price);
            group.BidVolume = context.GetUInt32Volume(priceInfo.BidVolume);
            group.AskVolume = context.GetUInt32Volume(priceInfo.AskVolume);
            group.BetweenVolume = context.GetUInt32Volume(priceInfo.BetweenVolume);
            // Ticks and Time are copied as they are, with no conversion through the context.
            group.Ticks = priceInfo.Ticks;
            group.Time = priceInfo.Time;
        }

        return message;
    }

    /// <summary>
    /// Crypto layout without open interest: prices and volumes use 64-bit conversions instead of
    /// 32-bit ones.
    /// </summary>
    private static ISbeMessage SerializeCoinVolumeCandle(ISerializationContext context, VolumeCandle candle, DirectBuffer buffer, Int32 offset)
    {
        var message = context.GetMessage<CoinVolumeCandleMessage_old>();
        message.WrapForEncode(buffer, offset);

        message.OpenTime = candle.OpenTime.Ticks;
        message.CloseTime = candle.CloseTime.Ticks;
        message.OpenPrice = context.GetUInt64Price(candle.OpenPrice);
        message.ClosePrice = context.GetUInt64Price(candle.ClosePrice);
        message.MinDelta = context.GetInt64Volume(candle.MinDelta);
        message.MaxDelta = context.GetInt64Volume(candle.MaxDelta);

        var priceInfos = candle.PriceInfos.CastToArray();
        var priceInfosGroup = message.PriceInfosCount(priceInfos.Length);

        foreach (var priceInfo in priceInfos)
        {
            var group = priceInfosGroup.Next();
            group.Price = context.GetUInt64Price(priceInfo.Price);
            group.AskVolume = context.GetUInt64Volume(priceInfo.AskVolume);
            group.BidVolume = context.GetUInt64Volume(priceInfo.BidVolume);
            group.BetweenVolume = context.GetUInt64Volume(priceInfo.BetweenVolume);
            group.Ticks = priceInfo.Ticks;
            group.Time = priceInfo.Time;
        }

        return message;
    }

    /// <summary>
    /// Crypto layout with open interest; the price and volume fields match
    /// SerializeCoinVolumeCandle, and three open-interest fields are added.
    /// </summary>
    private static ISbeMessage SerializeCoinOiVolumeCandle(ISerializationContext context, VolumeCandle candle, DirectBuffer buffer, Int32 offset)
    {
        var message = context.GetMessage<CoinOIVolumeCandleMessage_old>();
        message.WrapForEncode(buffer, offset);

        message.OpenTime = candle.OpenTime.Ticks;
        message.CloseTime = candle.CloseTime.Ticks;
        message.OpenPrice = context.GetUInt64Price(candle.OpenPrice);
        message.ClosePrice = context.GetUInt64Price(candle.ClosePrice);
        message.MinDelta = context.GetInt64Volume(candle.MinDelta);
        message.MaxDelta = context.GetInt64Volume(candle.MaxDelta);
        // Open interest is cast straight to double and not passed through the context's volume
        // conversion, so it is stored unscaled and read back with a plain decimal cast.
        message.OpenInterest = (Double)candle.OpenInterest;
        message.MinOpenInterest = (Double)candle.MinOpenInterest;
        message.MaxOpenInterest = (Double)candle.MaxOpenInterest;

        var priceInfos = candle.PriceInfos.CastToArray();
        var priceInfosGroup = message.PriceInfosCount(priceInfos.Length);

        foreach (var priceInfo in priceInfos)
        {
            var group = priceInfosGroup.Next();
            group.Price = context.GetUInt64Price(priceInfo.Price);
            group.AskVolume = context.GetUInt64Volume(priceInfo.AskVolume);
            group.BidVolume = context.GetUInt64Volume(priceInfo.BidVolume);
            group.BetweenVolume = context.GetUInt64Volume(priceInfo.BetweenVolume);
            group.Ticks = priceInfo.Ticks;
            group.Time = priceInfo.Time;
        }

        return message;
    }

    /// <summary>
    /// Index prices use the signed 32-bit conversion, and the high and low prices are stored
    /// directly because there are no price levels to rebuild them from.
    /// </summary>
    private static ISbeMessage SerializeIndexCandle(ISerializationContext context, VolumeCandle candle, DirectBuffer buffer, Int32 offset)
    {
        var candleMessage = context.GetMessage<IndexCandleMessage>();
        candleMessage.WrapForEncode(buffer, offset);

        candleMessage.OpenTime = candle.OpenTime.Ticks;
        candleMessage.CloseTime = candle.CloseTime.Ticks;
        candleMessage.OpenPrice = context.GetInt32Price(candle.OpenPrice);
        candleMessage.HighPrice = context.GetInt32Price(candle.HighPrice);
        candleMessage.LowPrice = context.GetInt32Price(candle.LowPrice);
        candleMessage.ClosePrice = context.GetInt32Price(candle.ClosePrice);

        return candleMessage;
    }

    /// <summary>
    /// Deserialize candle from buffer.
    /// </summary>
    /// <param name="version">A candle version.</param>
    public VolumeCandle Deserialize(ISerializationContext context, Int32 version, DirectBuffer buffer)
    {
        // The version number alone picks the decoder. 125, 127 and 128 read the older layouts,
        // whose levels include a Time field. 133, 134 and 135 read newer layouts whose levels have
        // no Time. 129 reads index candles.
        switch (version)
        {
            case 125:
                return DeserializeVolumeCandle(context, buffer);
            case 127:
                return DeserializeCryptoVolumeCandle(context, buffer);
            case 128:
                return DeserializeCryptoOiVolumeCandle(context, buffer);
            case 133:
                return DeserializeVolumeCandle2(context, buffer);
            case 134:
                return DeserializeCryptoVolumeCandle2(context, buffer);
            case 135:
                return DeserializeCryptoOiVolumeCandle2(context, buffer);
            case 129:
                return DeserializeIndexCandle(context, buffer);

            // These versions are named but are rejected like any unknown value.
            case 126:
            case 130:
            case 131:
            case 132:
            default:
                throw new ArgumentOutOfRangeException(nameof(version), version, $"Unsupported candle version: {version}");
        }
    }

    /// <summary>
    /// Reads the 32-bit layout that SerializeVolumeCandle writes, starting at the context's current
    /// Offset.
    /// </summary>
    private static VolumeCandle DeserializeVolumeCandle(ISerializationContext context, DirectBuffer buffer)
    {
        var candleMessage = context.GetMessage<VolumeCandleMessage_old>();
        // Block length 44 and version 1 are fixed here rather than taken from the message type, so
        // the decoder finds the price-level group 44 bytes after the start of the candle.
        candleMessage.WrapForDecode(buffer, context.Offset, 44, 1);

        var priceInfosGroup = candleMessage.PriceInfos;
        // Only the count is used to size the candle. High, low and total volumes and ticks are not
        // stored in this layout, so they start at zero and are rebuilt by the loop.
        var candle = new VolumeCandle(priceInfosGroup.Count)
        {
            Contract = context.Contract,
            OpenTime = new DateTime(candleMessage.OpenTime),
            CloseTime = new DateTime(candleMessage.CloseTime),
            OpenPrice = context.GetDecimalPrice(candleMessage.OpenPrice),
            ClosePrice = context.GetDecimalPrice(candleMessage.ClosePrice),
            OpenInterest = context.GetDecimalVolume(candleMessage.OpenInterest),
            MinOpenInterest = context.GetDecimalVolume(candleMessage.MinOpenInterest),
            MaxOpenInterest = context.GetDecimalVolume(candleMessage.MaxOpenInterest),
            MinDelta = context.GetDecimalVolume(candleMessage.MinDelta),
            MaxDelta = context.GetDecimalVolume(candleMessage.MaxDelta)
        };

        while (priceInfosGroup.HasNext)
        {
            var priceInfoMessage = priceInfosGroup.Next();
            var priceInfo = new PriceInfo
            {
                Price = context.GetDecimalPrice(priceInfoMessage.Price),
                BidVolume = context.GetDecimalVolume(priceInfoMessage.BidVolume),
                AskVolume = context.GetDecimalVolume(priceInfoMessage.AskVolume),
                BetweenVolume = context.GetDecimalVolume(priceInfoMessage.BetweenVolume),
                Ticks = priceInfoMessage.Ticks,
                Time = priceInfoMessage.Time
            };

            // Stats are updated from every entry before merging, so entries that repeat a price
            // still each add to the candle totals.
            UpdatePriceStats(candle, priceInfo);
            UpdateCandlePriceInfo(candle, priceInfo);
        }

        // Size is read only after the loop has consumed every price level, so it covers the group
        // data and Offset lands on the next candle.
        context.Offset += candleMessage.Size;

        // Detaches the shared message from the buffer once all fields have been read.
        candleMessage.UnWrap();
        return candle;
    }

    /// <summary>
    /// Same steps as DeserializeVolumeCandle for the 64-bit crypto layout, with a 48-byte block and
    /// no open-interest fields, so open interest stays at its default.
    /// </summary>
    private static VolumeCandle DeserializeCryptoVolumeCandle(ISerializationContext context, DirectBuffer buffer)
    {
        var candleMessage = context.GetMessage<CoinVolumeCandleMessage_old>();
        candleMessage.WrapForDecode(buffer, context.Offset, 48, 1);

        var priceInfosGroup = candleMessage.PriceInfos;
        var candle = new VolumeCandle(priceInfosGroup.Count)
        {
            Contract = context.Contract,
            OpenTime = new DateTime(candleMessage.OpenTime),
            CloseTime = new DateTime(candleMessage.CloseTime),
            OpenPrice = context.GetDecimalPrice(candleMessage.OpenPrice),
            ClosePrice = context.GetDecimalPrice(candleMessage.ClosePrice),
            MinDelta = context.GetDecimalVolume(candleMessage.MinDelta),
            MaxDelta = context.GetDecimalVolume(candleMessage.MaxDelta)
        };

        while (priceInfosGroup.HasNext)
        {
            var priceInfoMessage = priceInfosGroup.Next();
            var priceInfo = new PriceInfo
            {
                Price = context.GetDecimalPrice(priceInfoMessage.Price),
                BidVolume = context.GetDecimalVolume(priceInfoMessage.BidVolume),
                AskVolume = context.GetDecimalVolume(priceInfoMessage.AskVolume),
                BetweenVolume = context.GetDecimalVolume(priceInfoMessage.BetweenVolume),
                Ticks = priceInfoMessage.Ticks,
                Time = priceInfoMessage.Time
            };

            UpdatePriceStats(candle, priceInfo);
            UpdateCandlePriceInfo(candle, priceInfo);
        }

        context.Offset += candleMessage.Size;

        candleMessage.UnWrap();
        return candle;
    }

    private static VolumeCandle DeserializeCryptoOiVolumeCandle(ISerializationContext context, DirectBuffer buffer)
    {
        var candleMessage = context.GetMessage<CoinOIVolumeCandleMessage_old>();
        // The open-interest variant has a 72-byte block, so its group starts later than in the
        // plain crypto layout.
        candleMessage.WrapForDecode(buffer, context.Offset, 72, 1);

        var priceInfosGroup = candleMessage.PriceInfos;
        var candle = new VolumeCandle(priceInfosGroup.Count)
        {
            Contract = context.Contract,
            OpenTime = new DateTime(candleMessage.OpenTime),
            CloseTime = new DateTime(candleMessage.CloseTime),
            OpenPrice = context.GetDecimalPrice(candleMessage.OpenPrice),
            ClosePrice = context.GetDecimalPrice(candleMessage.ClosePrice),
            MinDelta = context.GetDecimalVolume(candleMessage.MinDelta),
            MaxDelta = context.GetDecimalVolume(candleMessage.MaxDelta),
            OpenInterest = (Decimal)candleMessage.OpenInterest,
            MinOpenInterest = (Decimal)candleMessage.MinOpenInterest,
            MaxOpenInterest = (Decimal)candleMessage.MaxOpenInterest
        };

        while (priceInfosGroup.HasNext)
        {
            var priceInfoMessage = priceInfosGroup.Next();
            var priceInfo = new PriceInfo
            {
                Price = context.GetDecimalPrice(priceInfoMessage.Price),
                BidVolume = context.GetDecimalVolume(priceInfoMessage.BidVolume),
                AskVolume = context.GetDecimalVolume(priceInfoMessage.AskVolume),
                BetweenVolume = context.GetDecimalVolume(priceInfoMessage.BetweenVolume),
                Ticks = priceInfoMessage.Ticks,
                Time = priceInfoMessage.Time
            };

            UpdatePriceStats(candle, priceInfo);
            UpdateCandlePriceInfo(candle, priceInfo);
        }

        context.Offset += candleMessage.Size;

        candleMessage.UnWrap();
        return candle;
    }

    /// <summary>
    /// Newer counterpart of DeserializeVolumeCandle: same 44-byte block and candle fields, but its
    /// levels carry no Time, so each PriceInfo keeps the default Time.
    /// </summary>
    private static VolumeCandle DeserializeVolumeCandle2(ISerializationContext context, DirectBuffer buffer)
    {
        var candleMessage = context.GetMessage<VolumeCandleMessage>();
        candleMessage.WrapForDecode(buffer, context.Offset, 44, 1);

        var priceInfosGroup = candleMessage.PriceInfos;
        var candle = new VolumeCandle(priceInfosGroup.Count)
        {
            Contract = context.Contract,
            OpenTime = new DateTime(candleMessage.OpenTime),
            CloseTime = new DateTime(candleMessage.CloseTime),
            OpenPrice = context.GetDecimalPrice(candleMessage.OpenPrice),
            ClosePrice = context.GetDecimalPrice(candleMessage.ClosePrice),
            OpenInterest = context.GetDecimalVolume(candleMessage.OpenInterest),
            MinOpenInterest = context.GetDecimalVolume(candleMessage.MinOpenInterest),
            MaxOpenInterest = context.GetDecimalVolume(candleMessage.MaxOpenInterest),
            MinDelta = context.GetDecimalVolume(candleMessage.MinDelta),
            MaxDelta = context.GetDecimalVolume(candleMessage.MaxDelta)
        };

        while (priceInfosGroup.HasNext)
        {
            var priceInfoMessage = priceInfosGroup.Next();
            var priceInfo = new PriceInfo
            {
                Price = context.GetDecimalPrice(priceInfoMessage.Price),
                BidVolume = context.GetDecimalVolume(priceInfoMessage.BidVolume),
                AskVolume = context.GetDecimalVolume(priceInfoMessage.AskVolume),
                BetweenVolume = context.GetDecimalVolume(priceInfoMessage.BetweenVolume),
                Ticks = priceInfoMessage.Ticks
            };

            UpdatePriceStats(candle, priceInfo);
            UpdateCandlePriceInfo(candle, priceInfo);
        }

        context.Offset += candleMessage.Size;

        candleMessage.UnWrap();
        return candle;
    }

    /// <summary>
    /// Newer counterpart of DeserializeCryptoVolumeCandle with a 48-byte block, and no Time on the
    /// levels.
    /// </summary>
    private static VolumeCandle DeserializeCryptoVolumeCandle2(ISerializationContext context, DirectBuffer buffer)
    {
        var candleMessage = context.GetMessage<CoinVolumeCandleMessage>();
        candleMessage.WrapForDecode(buffer, context.Offset, 48, 1);

        var priceInfosGroup = candleMessage.PriceInfos;
        var candle = new VolumeCandle(priceInfosGroup.Count)
        {
            Contract = context.Contract,
            OpenTime = new DateTime(candleMessage.OpenTime),
            CloseTime = new DateTime(candleMessage.CloseTime),
            OpenPrice = context.GetDecimalPrice(candleMessage.OpenPrice),
            ClosePrice = context.GetDecimalPrice(candleMessage.ClosePrice),
            MinDelta = context.GetDecimalVolume(candleMessage.MinDelta),
            MaxDelta = context.GetDecimalVolume(candleMessage.MaxDelta)
        };

        while (priceInfosGroup.HasNext)
        {
            var priceInfoMessage = priceInfosGroup.Next();
            var priceInfo = new PriceInfo
            {
                Price = context.GetDecimalPrice(priceInfoMessage.Price),
                BidVolume = context.GetDecimalVolume(priceInfoMessage.BidVolume),
                AskVolume = context.GetDecimalVolume(priceInfoMessage.AskVolume),
                BetweenVolume = context.GetDecimalVolume(priceInfoMessage.BetweenVolume),
                Ticks = priceInfoMessage.Ticks
            };

            UpdatePriceStats(candle, priceInfo);
            UpdateCandlePriceInfo(candle, priceInfo);
        }

        context.Offset += candleMessage.Size;

        candleMessage.UnWrap();
        return candle;
    }

    /// <summary>
    /// Newer counterpart of DeserializeCryptoOiVolumeCandle with a 72-byte block, and no Time on
    /// the levels.
    /// </summary>
    private static VolumeCandle DeserializeCryptoOiVolumeCandle2(ISerializationContext context, DirectBuffer buffer)
    {
        var candleMessage = context.GetMessage<CoinOIVolumeCandleMessage>();
        candleMessage.WrapForDecode(buffer, context.Offset, 72, 1);

        var priceInfosGroup = candleMessage.PriceInfos;
        var candle = new VolumeCandle(priceInfosGroup.Count)
        {
            Contract = context.Contract,
            OpenTime = new DateTime(candleMessage.OpenTime),
            CloseTime = new DateTime(candleMessage.CloseTime),
            OpenPrice = context.GetDecimalPrice(candleMessage.OpenPrice),
            ClosePrice = context.GetDecimalPrice(candleMessage.ClosePrice),
            MinDelta = context.GetDecimalVolume(candleMessage.MinDelta),
            MaxDelta = context.GetDecimalVolume(candleMessage.MaxDelta),
            OpenInterest = (Decimal)candleMessage.OpenInterest,
            MinOpenInterest = (Decimal)candleMessage.MinOpenInterest,
            MaxOpenInterest = (Decimal)candleMessage.MaxOpenInterest
        };

        while (priceInfosGroup.HasNext)
        {
            var priceInfoMessage = priceInfosGroup.Next();
            var priceInfo = new PriceInfo
            {
                Price = context.GetDecimalPrice(priceInfoMessage.Price),
                BidVolume = context.GetDecimalVolume(priceInfoMessage.BidVolume),
                AskVolume = context.GetDecimalVolume(priceInfoMessage.AskVolume),
                BetweenVolume = context.GetDecimalVolume(priceInfoMessage.BetweenVolume),
                Ticks = priceInfoMessage.Ticks
            };

            UpdatePriceStats(candle, priceInfo);
            UpdateCandlePriceInfo(candle, priceInfo);
        }

        context.Offset += candleMessage.Size;

        candleMessage.UnWrap();
        return candle;
    }

    /// <summary>
    /// Zero in HighPrice or LowPrice means no price seen yet. With entries at 10, 12 and 11 on a
    /// fresh candle, the high goes 10, 12, 12 and the low stays 10. Because zero means unset, an
    /// entry at 0 followed by one at 5 leaves a low of 5.
    /// </summary>
    private static void UpdatePriceStats(Candle candle, PriceInfo priceInfo)
    {
        if (priceInfo.Price > candle.HighPrice || candle.HighPrice == 0)
            candle.HighPrice = priceInfo.Price;

        if (priceInfo.Price < candle.LowPrice || candle.LowPrice == 0)
            candle.LowPrice = priceInfo.Price;

        // Candle totals are plain running sums over all decoded entries, so they depend on this
        // method being called once per entry.
        candle.BidVolume += priceInfo.BidVolume;
        candle.AskVolume += priceInfo.AskVolume;
        candle.BetweenVolume += priceInfo.BetweenVolume;
        candle.Ticks += priceInfo.Ticks;
    }

    /// <summary>
    /// Entries that share a price are merged into one level. The first entry object is added as it
    /// is and later entries with that price add into it. For example, two entries at price 100 with
    /// ask volumes 2 and 3 end up as one level with ask volume 5.
    /// </summary>
    private static void UpdateCandlePriceInfo(VolumeCandle candle, PriceInfo priceInfo)
    {
        var original = candle.TryGetPriceInfo(priceInfo.Price);
        if (original is null)
        {
            candle.AddPriceInfo(priceInfo);
            return;
        }

        original.AskVolume += priceInfo.AskVolume;
        original.BetweenVolume += priceInfo.BetweenVolume;
        original.BidVolume += priceInfo.BidVolume;
        original.Ticks += priceInfo.Ticks;
        // Time is added together like the volumes, not replaced, when two entries share a price.
        original.Time += priceInfo.Time;
    }

    /// <summary>
    /// Index candles have no price-level group, so the high and low prices are read straight from
    /// the message instead of being rebuilt.
    /// </summary>
    private static VolumeCandle DeserializeIndexCandle(ISerializationContext context, DirectBuffer buffer)
    {
        var candleMessage = context.GetMessage<IndexCandleMessage>();
        // A 32-byte block and version 1 are fixed here, matching the 32 that GetMessageSize
        // returns for index candles.
        candleMessage.WrapForDecode(buffer, context.Offset, 32, 1);

        var candle = new VolumeCandle
        {
            Contract = context.Contract,
            OpenTime = new DateTime(candleMessage.OpenTime),
            CloseTime = new DateTime(candleMessage.CloseTime),
            OpenPrice = context.GetDecimalPrice(candleMessage.OpenPrice),
            HighPrice = context.GetDecimalPrice(candleMessage.HighPrice),
            LowPrice = context.GetDecimalPrice(candleMessage.LowPrice),
            ClosePrice = context.GetDecimalPrice(candleMessage.ClosePrice)
        };

        // With no group to walk, Size is just the fixed block, and Offset moves past it to the
        // next candle.
        context.Offset += candleMessage.Size;

        candleMessage.UnWrap();
        return candle;
    }

    /// <summary>
    /// Any nonzero value counts, negative ones included, so a single nonzero field is enough to
    /// switch a crypto candle to the open-interest layout in both GetMessageSize and Serialize.
    /// </summary>
    private static Boolean IsUsingOpenInterest(VolumeCandle candle) =>
        candle.MaxOpenInterest != 0 || candle.MinOpenInterest != 0 || candle.OpenInterest != 0;
}
