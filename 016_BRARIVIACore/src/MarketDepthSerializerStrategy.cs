/// <summary>
/// Encodes and decodes market-depth records as SBE messages, choosing one of three record layouts
/// by the contract's instrument type. A per-stream header holds tick size, lot size and last time;
/// SerializeContext writes it, and DeserializeContext reads it back and points the context's Offset
/// just past it. Each record is then written at a caller-given offset, while the Deserialize
/// methods read at context.Offset and advance it by the record size, so records must be read in
/// stored order after the header. Price and volume go through the context's integer conversion
/// helpers in both directions.
/// </summary>
internal sealed class MarketDepthSerializerStrategy : BRARIVIA.Core.Storage.Serialization.Strategies.ISbeSerializerStrategy<BRARIVIA.Core.Models.MarketDepth>
{
    public BRARIVIA.Core.Storage.Serialization.ISerializationContext CreateContext(BRARIVIA.Core.Models.Contract contract)
    {
        return new ContractSerializationContext(contract);
    }
    /// <summary>
    /// Constant for every contract: the header holds three 8-byte fields (TickSize and LotSize as
    /// double, LastTime as long ticks), 8 + 8 + 8 = 24, so a change to the fields written in
    /// SerializeContext has to be matched here.
    /// </summary>
    public int GetContextSize()
    {
        return 24;
    }
    public BRARIVIA.Core.Sbe.ISbeMessage SerializeContext(BRARIVIA.Core.Storage.Serialization.ISerializationContext context, BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
    {
        // Only a ContractSerializationContext is accepted; any other context type, or null,
        // throws, with the actual type name put into the message.
        ContractSerializationContext contractContext = context as ContractSerializationContext;
        if (contractContext == null)
            throw new System.InvalidOperationException(StringTable.Get(-1817415121) + Utils.Common.ReflectionExtensions.GetTypeName(context) + StringTable.Get(-1817424555));
        // The message object comes from the context rather than being allocated here; it is
        // wrapped over the caller's buffer at the given offset before any field is set.
        BRARIVIA.Core.Storage.Messages.MarketDepthStorageContextMessage message = context.GetMessage<BRARIVIA.Core.Storage.Messages.MarketDepthStorageContextMessage>();
        message.WrapForEncode(buffer, offset);
        // Tick and lot size are kept in the context as decimal but stored as double, so values a
        // double cannot represent exactly come back slightly different after DeserializeContext.
        message.TickSize = (double)contractContext.TickSize;
        message.LotSize = (double)contractContext.LotSize;
        message.LastTime = contractContext.LastTime.Ticks;
        return message;
    }
    public BRARIVIA.Core.Storage.Serialization.ISerializationContext DeserializeContext(BRARIVIA.Core.Models.Contract contract, BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
    {
        // The returned context is built from the contract argument; the header bytes supply only
        // tick size and lot size.
        ContractSerializationContext context = new ContractSerializationContext(contract);
        BRARIVIA.Core.Storage.Messages.MarketDepthStorageContextMessage message = context.GetMessage<BRARIVIA.Core.Storage.Messages.MarketDepthStorageContextMessage>();
        // Decoding uses the message object's own BlockLength and SchemaVersion, so the stored
        // header is read with the current layout.
        message.WrapForDecode(buffer, offset, message.BlockLength, message.SchemaVersion);
        context.TickSize = (decimal)message.TickSize;
        context.LotSize = (decimal)message.LotSize;
        // Record decoding starts here: with a header at offset 0, the first Deserialize call reads
        // at 0 + message.Size.
        context.Offset = offset + message.Size;
        BRARIVIA.Core.Storage.StorageExtensions.UnWrap(message);
        return context;
    }
    /// <summary>
    /// Sizes follow the record layouts: time ticks 8 + type 1 + 32-bit price 4 + 32-bit volume 4 =
    /// 17; stocks add one Ecn byte for 18; crypto uses 64-bit price and volume, 8 + 1 + 8 + 8 = 25.
    /// </summary>
    public int GetMessageSize(BRARIVIA.Core.Storage.Serialization.ISerializationContext context, BRARIVIA.Core.Models.MarketDepth depth)
    {
        switch (depth.Contract.Type)
        {
            // Any type not listed jumps to the Forex case, so unknown types throw just as Forex
            // and Indexes do.
            default:
                goto case BRARIVIA.Core.Models.InstrumentTypes.Forex;
            case BRARIVIA.Core.Models.InstrumentTypes.UsStocks:
            case BRARIVIA.Core.Models.InstrumentTypes.EuStocks:
                return 18;
            case BRARIVIA.Core.Models.InstrumentTypes.UsFutures:
            case BRARIVIA.Core.Models.InstrumentTypes.RusFutures:
            case BRARIVIA.Core.Models.InstrumentTypes.RusStocks:
            case BRARIVIA.Core.Models.InstrumentTypes.RusCurrency:
            case BRARIVIA.Core.Models.InstrumentTypes.RusPerpetualFutures:
                return 17;
            case BRARIVIA.Core.Models.InstrumentTypes.Crypto:
            case BRARIVIA.Core.Models.InstrumentTypes.CryptoFutures:
                return 25;
            case BRARIVIA.Core.Models.InstrumentTypes.Forex:
            case BRARIVIA.Core.Models.InstrumentTypes.Indexes:
                throw new System.ArgumentOutOfRangeException(StringTable.Get(-1817426437), context.Contract.Type, StringTable.Get(-1817415302));
        }
    }
    /// <summary>
    /// Uses the same instrument-type grouping as GetMessageSize; adding a type to one switch
    /// without the other makes the reserved size differ from the written layout.
    /// </summary>
    public BRARIVIA.Core.Sbe.ISbeMessage Serialize(BRARIVIA.Core.Storage.Serialization.ISerializationContext context, BRARIVIA.Core.Models.MarketDepth depth, BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
    {
        switch (depth.Contract.Type)
        {
            default:
                goto case BRARIVIA.Core.Models.InstrumentTypes.Forex;
            case BRARIVIA.Core.Models.InstrumentTypes.UsStocks:
            case BRARIVIA.Core.Models.InstrumentTypes.EuStocks:
                return SerializeStockDepth(context, depth, buffer, offset);
            case BRARIVIA.Core.Models.InstrumentTypes.UsFutures:
            case BRARIVIA.Core.Models.InstrumentTypes.RusFutures:
            case BRARIVIA.Core.Models.InstrumentTypes.RusStocks:
            case BRARIVIA.Core.Models.InstrumentTypes.RusCurrency:
            case BRARIVIA.Core.Models.InstrumentTypes.RusPerpetualFutures:
                return SerializeDepth(context, depth, buffer, offset);
            case BRARIVIA.Core.Models.InstrumentTypes.Crypto:
            case BRARIVIA.Core.Models.InstrumentTypes.CryptoFutures:
                return SerializeCoinDepth(context, depth, buffer, offset);
            case BRARIVIA.Core.Models.InstrumentTypes.Forex:
            case BRARIVIA.Core.Models.InstrumentTypes.Indexes:
                throw new System.ArgumentOutOfRangeException(StringTable.Get(-1817426437), context.Contract.Type, StringTable.Get(-1817415302));
        }
    }
    private static BRARIVIA.Core.Sbe.ISbeMessage SerializeDepth(BRARIVIA.Core.Storage.Serialization.ISerializationContext context, BRARIVIA.Core.Models.MarketDepth depth, BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
    {
        BRARIVIA.Core.Storage.Messages.MarketDepthMessage message = context.GetMessage<BRARIVIA.Core.Storage.Messages.MarketDepthMessage>();
        message.WrapForEncode(buffer, offset);
        message.Time = depth.Time.Ticks;
        // The depth type is narrowed to a byte and stored as MarketDepthTypes; the decode side
        // casts it back to MarketDataTypes, so the round trip relies on the two enums sharing
        // numeric values.
        message.Type = (BRARIVIA.Core.Storage.Messages.MarketDepthTypes)(byte)depth.Type;
        // Price and volume are turned into 32-bit integers by the context, so their range and
        // precision depend on the context's conversion.
        message.Price = context.GetUInt32Price(depth.Price);
        message.Volume = context.GetUInt32Volume(depth.Volume);
        return message;
    }
    private static BRARIVIA.Core.Sbe.ISbeMessage SerializeCoinDepth(BRARIVIA.Core.Storage.Serialization.ISerializationContext context, BRARIVIA.Core.Models.MarketDepth depth, BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
    {
        BRARIVIA.Core.Storage.Messages.CoinMarketDepthMessage message = context.GetMessage<BRARIVIA.Core.Storage.Messages.CoinMarketDepthMessage>();
        message.WrapForEncode(buffer, offset);
        message.Time = depth.Time.Ticks;
        message.Type = (BRARIVIA.Core.Storage.Messages.MarketDepthTypes)(byte)depth.Type;
        // Crypto records use 64-bit conversions, which is why this layout is 8 bytes longer than
        // the 17-byte one.
        message.Price = context.GetUInt64Price(depth.Price);
        message.Volume = context.GetUInt64Volume(depth.Volume);
        return message;
    }
    private static BRARIVIA.Core.Sbe.ISbeMessage SerializeStockDepth(BRARIVIA.Core.Storage.Serialization.ISerializationContext context, BRARIVIA.Core.Models.MarketDepth depth, BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
    {
        BRARIVIA.Core.Storage.Messages.StockMarketDepthMessage message = context.GetMessage<BRARIVIA.Core.Storage.Messages.StockMarketDepthMessage>();
        message.WrapForEncode(buffer, offset);
        message.Time = depth.Time.Ticks;
        message.Type = (BRARIVIA.Core.Storage.Messages.MarketDepthTypes)(byte)depth.Type;
        message.Price = context.GetUInt32Price(depth.Price);
        message.Volume = context.GetUInt32Volume(depth.Volume);
        // The Ecn value is truncated to a single byte; ids above 255 would not survive the round
        // trip.
        message.Ecn = (byte)depth.Ecn;
        return message;
    }
    /// <summary>
    /// The stored template id alone picks the layout: 130 is read as MarketDepthMessage, 131 as
    /// CoinMarketDepthMessage, 132 as StockMarketDepthMessage; any other id throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public BRARIVIA.Core.Models.MarketDepth Deserialize(BRARIVIA.Core.Storage.Serialization.ISerializationContext context, int templateId, BRARIVIA.Core.Sbe.DirectBuffer buffer)
    {
        switch (templateId)
        {
            case 130:
                return DeserializeDepth(context, buffer);
            case 131:
                return DeserializeCoinDepth(context, buffer);
            case 132:
                return DeserializeStockDepth(context, buffer);
            default:
                throw new System.ArgumentOutOfRangeException(StringTable.Get(-1817415051), templateId, StringTable.Get(-1817415160));
        }
    }
    private static BRARIVIA.Core.Models.MarketDepth DeserializeDepth(BRARIVIA.Core.Storage.Serialization.ISerializationContext context, BRARIVIA.Core.Sbe.DirectBuffer buffer)
    {
        BRARIVIA.Core.Storage.Messages.MarketDepthMessage message = context.GetMessage<BRARIVIA.Core.Storage.Messages.MarketDepthMessage>();
        // Reads at context.Offset, which DeserializeContext set past the header and each earlier
        // record moved forward.
        message.WrapForDecode(buffer, context.Offset, message.BlockLength, message.SchemaVersion);
        BRARIVIA.Core.Models.MarketDepth depth = new BRARIVIA.Core.Models.MarketDepth();
        // new DateTime(long) gives a value with DateTimeKind.Unspecified, whatever kind the
        // written time had.
        depth.Time = new System.DateTime(message.Time);
        // The contract is not stored in the record; it comes from the context, so every record
        // read through one context gets the same contract.
        depth.Contract = context.Contract;
        depth.Type = (BRARIVIA.Core.Models.MarketDataTypes)message.Type;
        depth.Price = context.GetDecimalPrice(message.Price);
        depth.Volume = context.GetDecimalVolume(message.Volume);
        // Advancing Offset here is what lets the next Deserialize call find the following record;
        // skipping it would decode the same bytes again.
        context.Offset += message.Size;
        BRARIVIA.Core.Storage.StorageExtensions.UnWrap(message);
        return depth;
    }
    private static BRARIVIA.Core.Models.MarketDepth DeserializeCoinDepth(BRARIVIA.Core.Storage.Serialization.ISerializationContext context, BRARIVIA.Core.Sbe.DirectBuffer buffer)
    {
        BRARIVIA.Core.Storage.Messages.CoinMarketDepthMessage message = context.GetMessage<BRARIVIA.Core.Storage.Messages.CoinMarketDepthMessage>();
        // Same steps as DeserializeDepth, but with the 64-bit price and volume layout.
        message.WrapForDecode(buffer, context.Offset, message.BlockLength, message.SchemaVersion);
        BRARIVIA.Core.Models.MarketDepth depth = new BRARIVIA.Core.Models.MarketDepth();
        depth.Time = new System.DateTime(message.Time);
        depth.Contract = context.Contract;
        depth.Type = (BRARIVIA.Core.Models.MarketDataTypes)message.Type;
        depth.Price = context.GetDecimalPrice(message.Price);
        depth.Volume = context.GetDecimalVolume(message.Volume);
        context.Offset += message.Size;
        BRARIVIA.Core.Storage.StorageExtensions.UnWrap(message);
        return depth;
    }
    private static BRARIVIA.Core.Models.MarketDepth DeserializeStockDepth(BRARIVIA.Core.Storage.Serialization.ISerializationContext context, BRARIVIA.Core.Sbe.DirectBuffer buffer)
    {
        BRARIVIA.Core.Storage.Messages.StockMarketDepthMessage message = context.GetMessage<BRARIVIA.Core.Storage.Messages.StockMarketDepthMessage>();
        message.WrapForDecode(buffer, context.Offset, message.BlockLength, message.SchemaVersion);
        BRARIVIA.Core.Models.MarketDepth depth = new BRARIVIA.Core.Models.MarketDepth();
        depth.Time = new System.DateTime(message.Time);
        depth.Contract = context.Contract;
        depth.Type = (BRARIVIA.Core.Models.MarketDataTypes)message.Type;
        depth.Price = context.GetDecimalPrice(message.Price);
        depth.Volume = context.GetDecimalVolume(message.Volume);
        // The Ecn byte is widened back to EcnId; only this layout carries it, so depths read from
        // the other two templates keep the default Ecn.
        depth.Ecn = (BRARIVIA.Core.Models.EcnId)message.Ecn;
        context.Offset += message.Size;
        BRARIVIA.Core.Storage.StorageExtensions.UnWrap(message);
        return depth;
    }
}
