/*
 * Serializes a mixed stream of trades, market depth, big trades and volume candles by forwarding
 * each entity to the strategy for its kind, while this class owns the shared context block. That
 * context carries tick size, lot size, last id and last time. Reading it back sets the context's
 * Offset to the first entity. Writing dispatches on EntityType and reading on the template id
 * passed in, so the two switches must cover the same kinds.
 */
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.Messages;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Storage.Serialization.Strategies;
using Utils.Common;

internal sealed class EntitySerializerStrategy : ISbeSerializerStrategy<IEntity>
{
    /// <summary>
    /// One instance per entity kind, created with this strategy and reused for every call.
    /// </summary>
    private readonly TradeSerializerStrategy _quote = new();
    private readonly MarketDepthSerializerStrategy _marketDepth = new();
    private readonly BigTradeSerializerStrategy _bigTrade = new();
    private readonly SbeVolumeCandleStrategy _volumeCandle = new();

    public ISerializationContext CreateContext(Contract contract)
    {
        return new ContractSerializationContext(contract);
    }

    /// <summary>
    /// Reported size of the context block, which unlike the candle context also carries LastId;
    /// keep it in step with SerializeContext.
    /// </summary>
    public int GetContextSize()
    {
        return 32;
    }

    public ISbeMessage SerializeContext(ISerializationContext context, DirectBuffer directBuffer, int offset)
    {
        if (context is not ContractSerializationContext tradeContext)
        {
            throw new InvalidOperationException($"{nameof(context)} type '{context.GetTypeName()}' is not '{nameof(ContractSerializationContext)}'");
        }

        var message = context.GetMessage<TradeStorageContextMessage>();
        message.WrapForEncode(directBuffer, offset);
        message.TickSize = (double)tradeContext.TickSize;
        message.LotSize = (double)tradeContext.LotSize;
        message.LastId = tradeContext.LastId;
        message.LastTime = tradeContext.LastTime.Ticks;

        return message;
    }

    /// <summary>
    /// Same shape as the candle context reader plus LastId; Offset ends just past the context
    /// block, so the first entity read starts there.
    /// </summary>
    public ISerializationContext DeserializeContext(Contract contract, DirectBuffer directBuffer, int offset)
    {
        var context = new ContractSerializationContext(contract);
        var message = context.GetMessage<TradeStorageContextMessage>();
        message.WrapForDecode(directBuffer, offset, message.BlockLength, message.SchemaVersion);

        context.TickSize = (decimal)message.TickSize;
        context.LotSize = (decimal)message.LotSize;
        context.LastId = message.LastId;
        context.LastTime = new DateTime(message.LastTime);
        context.Offset = offset + message.Size;

        message.UnWrap();

        return context;
    }
    /// <summary>
    /// The cast follows EntityType, so an entity whose EntityType does not match its runtime class
    /// throws InvalidCastException. Types outside these four, Candle included, throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public int GetMessageSize(ISerializationContext context, IEntity entity)
    {
        return entity.EntityType switch
        {
            EntityTypes.Trade => _quote.GetMessageSize(context, (Trade)entity),
            EntityTypes.MarketDepth => _marketDepth.GetMessageSize(context, (MarketDepth)entity),
            EntityTypes.BigTrade => _bigTrade.GetMessageSize(context, (BigTrade)entity),
            EntityTypes.VolumeCandle => _volumeCandle.GetMessageSize(context, (VolumeCandle)entity),

            _ => throw new ArgumentOutOfRangeException(nameof(entity.EntityType), entity.EntityType, $"Value not considered."),
        };
    }
    /// <summary>
    /// Mirrors GetMessageSize case by case, and every inner strategy is handed this same context
    /// object.
    /// </summary>
    public ISbeMessage Serialize(ISerializationContext context, IEntity entity, DirectBuffer directBuffer, int offset)
    {
        return entity.EntityType switch
        {
            EntityTypes.Trade => _quote.Serialize(context, (Trade)entity, directBuffer, offset),
            EntityTypes.MarketDepth => _marketDepth.Serialize(context, (MarketDepth)entity, directBuffer, offset),
            EntityTypes.BigTrade => _bigTrade.Serialize(context, (BigTrade)entity, directBuffer, offset),
            EntityTypes.VolumeCandle => _volumeCandle.Serialize(context, (VolumeCandle)entity, directBuffer, offset),

            _ => throw new ArgumentOutOfRangeException(nameof(entity.EntityType), entity.EntityType, $"Value not considered."),
        };
    }
    /// <summary>
    /// Template ids are grouped by the strategy that decodes them; an id added to an inner strategy
    /// must also be listed here, or the call throws before reaching that strategy.
    /// </summary>
    public IEntity Deserialize(ISerializationContext context, int templateId, DirectBuffer directBuffer)
    {
        return templateId switch
        {
            101 or
            102 or
            103 or
            104 or
            105 or
            106 or
            107 or
            136 => _quote.Deserialize(context, templateId, directBuffer),

            130 or
            131 or
            132 => _marketDepth.Deserialize(context, templateId, directBuffer),

            110 or
            111 or
            112 or
            113 or
            114 => _bigTrade.Deserialize(context, templateId, directBuffer),

            125 or
            127 or
            128 or
            129 or
            133 or
            134 or
            135 => _volumeCandle.Deserialize(context, templateId, directBuffer),

            _ => throw new ArgumentOutOfRangeException(nameof(templateId), templateId, $"Value not considered.")
        };
    }
}
