/*
 * Encodes and decodes trades as SBE messages whose layout depends on the contract's instrument
 * type. A 32-byte context header holds tick size, lot size, last id and last time, and
 * DeserializeContext sets the context offset just past it. GetMessageSize and Serialize make the
 * same choice of message for each instrument type, so the reported size matches what is written.
 * Deserialize picks a decoder by message code. Each decoder reads at the context offset and
 * advances it, so trades must be read one after another in stored order.
 */
using System;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Messages;
using BRARIVIA.Core.Storage.Serialization;
using BRARIVIA.Core.Storage.Serialization.Strategies;
using Utils.Common;

internal sealed class TradeSerializerStrategy : ISbeSerializerStrategy<Trade>
{
	/// <summary>
	/// The returned context is the only kind SerializeContext accepts; any other context type makes
	/// it throw.
	/// </summary>
	public ISerializationContext CreateContext(Contract contract)
	{
		return new ContractSerializationContext(contract);
	}

	public int GetContextSize()
	{
		return 32;
	}

	public ISbeMessage SerializeContext(ISerializationContext context, DirectBuffer target, int offset)
	{
	    switch (context)
	    {
	        case ContractSerializationContext sbeContext:
	        {
	            // Prices and sizes are written as doubles and LastTime as raw ticks;
	            // DeserializeContext converts them back to decimal and DateTime.
	            TradeStorageContextMessage msg = context.GetMessage<TradeStorageContextMessage>();
	            msg.WrapForEncode(target, offset);
	            msg.TickSize = (double)sbeContext.TickSize;
	            msg.LotSize = (double)sbeContext.LotSize;
	            msg.LastId = sbeContext.LastId;
	            msg.LastTime = sbeContext.LastTime.Ticks;

	            return msg;
	        }
	        // Only ContractSerializationContext has a header layout here; any other context type
	        // is rejected.
	        default:
	            throw new InvalidOperationException("セ鼃覞$芔賀蠆爨ﻠꠁ鎂苅㣇Բ隉衋" + context.GetTypeName() + "セ鼃覞Ŀ芙質蠜爘ﻚꠄ鎀英㢂國衁ࠎ䍐舆◖䮔糘箞躐");
	    }
	}

	public ISerializationContext DeserializeContext(Contract contract, DirectBuffer source, int offset)
	{
	    ContractSerializationContext result = new ContractSerializationContext(contract);
	    TradeStorageContextMessage msg = result.GetMessage<TradeStorageContextMessage>();
		// Block length and schema version are taken from the message instance, not read from the
		// buffer.
		msg.WrapForDecode(source, offset, msg.BlockLength, msg.SchemaVersion);
		result.TickSize = (decimal)msg.TickSize;
		result.LotSize = (decimal)msg.LotSize;
		result.LastId = msg.LastId;
		result.LastTime = new DateTime(msg.LastTime);
		// Sets the read position just past the header, so the first trade decoder starts there;
		// every decoder then moves it forward.
		result.Offset = offset + msg.Size;
		msg.UnWrap();
		return result;
	}

	/// <summary>
	/// Returns the bytes needed for one trade message by instrument type. Each size matches the
	/// block length its decoder passes to WrapForDecode: for example 18 for US and EU stocks, 29
	/// for Russian futures and 16 for indexes.
	/// </summary>
	public int GetMessageSize(ISerializationContext context, Trade item)
	{
		switch (item.Contract.Type)
		{
			case InstrumentTypes.UsStocks:
			case InstrumentTypes.EuStocks:
				return 18;
			case InstrumentTypes.UsFutures:
				return 17;
			case InstrumentTypes.RusStocks:
				return 25;
			case InstrumentTypes.RusCurrency:
				return 25;
			case InstrumentTypes.RusFutures:
			case InstrumentTypes.RusPerpetualFutures:
				return 29;
			case InstrumentTypes.Crypto:
			case InstrumentTypes.CryptoFutures:
				// Crypto trades with zero open interest use the 25-byte message without an OI
				// field; any other value needs the 33-byte one, the same test Serialize uses.
				return item.OpenInterest == 0 
                    ? 25 
                    : 33;
			case InstrumentTypes.Indexes:
				return 16;
			// Unlisted instrument types have no message layout and throw.
			default:
				throw new ArgumentOutOfRangeException("壗烻韯~崜媴﨎ꠄ鵑鏍㪐䅓蓋舘鬍", context.Contract.Type, "壴炢額~崾媹ﮁꠅ鵙鎾㪋䄓蒂舑鬃嚖");
		}
	}

	/// <summary>
	/// Dispatches by instrument type to the encoder whose message size GetMessageSize reported; the
	/// encoder wraps the buffer at offset and returns the filled message.
	/// </summary>
	public ISbeMessage Serialize(ISerializationContext context, Trade item, DirectBuffer target, int offset)
	{
		switch (item.Contract.Type)
		{
			case InstrumentTypes.UsStocks:
			case InstrumentTypes.EuStocks:
				return SerializeStock(context, item, target, offset);
			case InstrumentTypes.UsFutures:
				return SerializeFuture(context, item, target, offset);
			case InstrumentTypes.RusStocks:
				return SerializeRuStock(context, item, target, offset);
			case InstrumentTypes.RusCurrency:
				return SerializeRuCurrency(context, item, target, offset);
			case InstrumentTypes.RusFutures:
			case InstrumentTypes.RusPerpetualFutures:
				return SerializeRuFuture(context, item, target, offset);
			case InstrumentTypes.Crypto:
			case InstrumentTypes.CryptoFutures:
				{
					// With zero open interest the shorter message is written, and DeserializeCoin
					// does not set OpenInterest when reading it back.
					if (item.OpenInterest == 0)
						return SerializeCoin(context, item, target, offset);
					return SerializeCoinOI(context, item, target, offset);
				}
			case InstrumentTypes.Indexes:
				return SerializeIndex(context, item, target, offset);
			default:
				throw new ArgumentOutOfRangeException("壗烻韯~崜媴﨎ꠄ鵑鏍㪐䅓蓋舘鬍", context.Contract.Type, "壴炢額~崾媹ﮁꠅ鵙鎾㪋䄓蒂舑鬃嚖");
		}
	}

	/// <summary>
	/// US and EU stock trades hold ticks, direction, a 32-bit unsigned price and volume from the
	/// context, and the ECN id cast to one byte.
	/// </summary>
	private static ISbeMessage SerializeStock(ISerializationContext context, Trade item, DirectBuffer target, int offset)
	{
		StockTradeMessage trade = context.GetMessage<StockTradeMessage>();
		trade.WrapForEncode(target, offset);
		#region DateTime
		trade.Time = item.Time.Ticks;
		#endregion
		trade.Type = (TradeTypes)item.Direction;
		trade.Price = context.GetUInt32Price(item.Price);
		trade.Volume = context.GetUInt32Volume(item.Volume);
		trade.Ecn = (byte)item.Ecn;
		return trade;
	}

	/// <summary>
	/// US futures use the stock layout without the ECN byte, one byte shorter at 17.
	/// </summary>
	private static ISbeMessage SerializeFuture(ISerializationContext context, Trade item, DirectBuffer target, int offset)
	{
		FutTradeMessage trade = context.GetMessage<FutTradeMessage>();
		trade.WrapForEncode(target, offset);
		#region DateTime
		trade.Time = item.Time.Ticks;
		#endregion
		trade.Type = (TradeTypes)item.Direction;
		trade.Price = context.GetUInt32Price(item.Price);
		trade.Volume = context.GetUInt32Volume(item.Volume);
		return trade;
	}

	/// <summary>
	/// Russian futures add the trade id and open interest; open interest is encoded as a signed
	/// 32-bit volume and decoded back through GetDecimalVolume.
	/// </summary>
	private static ISbeMessage SerializeRuFuture(ISerializationContext context, Trade item, DirectBuffer target, int offset)
	{
		RuFutTradeMessage trade = context.GetMessage<RuFutTradeMessage>();
		trade.WrapForEncode(target, offset);
		trade.Id = item.Id;
		#region DateTime
		trade.Time = item.Time.Ticks;
		#endregion
		trade.Type = (TradeTypes)item.Direction;
		trade.Price = context.GetUInt32Price(item.Price);
		trade.Volume = context.GetUInt32Volume(item.Volume);
		trade.OI = context.GetInt32Volume(item.OpenInterest);
		return trade;
	}

	/// <summary>
	/// Russian stocks add the trade id to the unsigned price and volume.
	/// </summary>
	private static ISbeMessage SerializeRuStock(ISerializationContext context, Trade item, DirectBuffer target, int offset)
	{
		RuStockTradeMessage trade = context.GetMessage<RuStockTradeMessage>();
		trade.WrapForEncode(target, offset);
		trade.Id = item.Id;
		#region DateTime
		trade.Time = item.Time.Ticks;
		#endregion
		trade.Type = (TradeTypes)item.Direction;
		trade.Price = context.GetUInt32Price(item.Price);
		trade.Volume = context.GetUInt32Volume(item.Volume);
		return trade;
	}
	/// <summary>
	/// Same fields as Russian stocks, but the price goes through the signed 32-bit conversion, and
	/// DeserializeCurrency reads it back with GetDecimalPrice.
	/// </summary>
	private static ISbeMessage SerializeRuCurrency(ISerializationContext context, Trade item, DirectBuffer target, int offset)
	{
		RuCurrencyTradeMessage trade = context.GetMessage<RuCurrencyTradeMessage>();
		trade.WrapForEncode(target, offset);
		trade.Id = item.Id;
		#region DateTime
		trade.Time = item.Time.Ticks;
		#endregion
		trade.Type = (TradeTypes)item.Direction;
		trade.Price = context.GetInt32Price(item.Price);
		trade.Volume = context.GetUInt32Volume(item.Volume);
		return trade;
	}

	/// <summary>
	/// Crypto trades without open interest use a 64-bit unsigned price and volume.
	/// </summary>
	private static ISbeMessage SerializeCoin(ISerializationContext context, Trade item, DirectBuffer target, int offset)
	{
		CoinTradeMessage trade = context.GetMessage<CoinTradeMessage>();
		trade.WrapForEncode(target, offset);
		#region DateTime
		trade.Time = item.Time.Ticks;
		#endregion
		trade.Type = (TradeTypes)item.Direction;
		trade.Price = context.GetUInt64Price(item.Price);
		trade.Volume = context.GetUInt64Volume(item.Volume);
		return trade;
	}

	private static ISbeMessage SerializeCoinOI(ISerializationContext context, Trade item, DirectBuffer target, int offset)
	{
		CoinOITradeMessage trade = context.GetMessage<CoinOITradeMessage>();
		trade.WrapForEncode(target, offset);
		#region DateTime
		trade.Time = item.Time.Ticks;
		#endregion
		trade.Type = (TradeTypes)item.Direction;
		trade.Price = context.GetUInt64Price(item.Price);
		trade.Volume = context.GetUInt64Volume(item.Volume);
		// Open interest is stored as a double directly, not through the context's volume
		// conversion, and comes back by a decimal cast.
		trade.OpenInterest = (double)item.OpenInterest;
		return trade;
	}

	/// <summary>
	/// Indexes write only time and a signed 64-bit price; DeserializeIndex does not set Direction
	/// or Volume.
	/// </summary>
	private static ISbeMessage SerializeIndex(ISerializationContext context, Trade item, DirectBuffer target, int offset)
	{
		IndexTradeMessage trade = context.GetMessage<IndexTradeMessage>();
		trade.WrapForEncode(target, offset);
		#region DateTime
		trade.Time = item.Time.Ticks;
		#endregion
		trade.Price = context.GetInt64Price(item.Price);
		return trade;
	}

	/// <summary>
	/// Picks the decoder from the message code: 101 futures, 102 stocks, 103 coin, 104 Russian
	/// futures, 105 Russian stocks, 106 coin with open interest, 107 index, 136 currency. Any other
	/// code throws.
	/// </summary>
	public Trade Deserialize(ISerializationContext context, int code, DirectBuffer source)
	{
		switch (code)
		{
			default:
				throw new ArgumentOutOfRangeException("壴烪類㩓崴嬁ꠁ降碰౧", code, "壴烪類㨅剙㻤낅陎磴");
			case 102:
				return DeserializeStock(context, source);
			case 101:
				return DeserializeFuture(context, source);
			case 105:
				return DeserializeRuStock(context, source);
			case 136:
				return DeserializeCurrency(context, source);
			case 104:
				return DeserializeRuFuture(context, source);
			case 107:
				return DeserializeIndex(context, source);
			case 103:
				return DeserializeCoin(context, source);
            case 106:
                return DeserializeCoinOI(context, source);
		}
	}

    /// <summary>
    /// Each decoder wraps the buffer at the context offset with its fixed block length and schema
    /// version 1. It copies the fields into a new Trade bound to the context's contract, then
    /// advances the offset by the message size before releasing the message.
    /// </summary>
    private static Trade DeserializeCoin(ISerializationContext context, DirectBuffer source)
    {
        CoinTradeMessage msg = context.GetMessage<CoinTradeMessage>();
        msg.WrapForDecode(source, context.Offset, 25, 1);
        Trade result = new Trade
        {
            Time = new DateTime(msg.Time),
            Contract = context.Contract,
            Direction = (TradeDirections)msg.Type,
            Price = context.GetDecimalPrice(msg.Price),
            Volume = context.GetDecimalVolume(msg.Volume)
        };

        // Advancing here is what lets the next Deserialize call start at the following trade;
        // without it the same bytes would be decoded again.
        context.Offset += msg.Size;
        msg.UnWrap();

        return result;
    }

    /// <summary>
    /// Open interest is read from the 33-byte message as a double and cast to decimal.
    /// </summary>
    private static Trade DeserializeCoinOI(ISerializationContext context, DirectBuffer source)
    {
        CoinOITradeMessage msg = context.GetMessage<CoinOITradeMessage>();
        msg.WrapForDecode(source, context.Offset, 33, 1);
        Trade result = new Trade
        {
            Time = new DateTime(msg.Time),
            Contract = context.Contract,
            Direction = (TradeDirections)msg.Type,
            Price = context.GetDecimalPrice(msg.Price),
            Volume = context.GetDecimalVolume(msg.Volume),
            OpenInterest = (decimal)msg.OpenInterest
        };

        context.Offset += msg.Size;
        msg.UnWrap();

        return result;
    }

	/// <summary>
	/// Restores the ECN id from its byte and the other stock fields through the context's price and
	/// volume conversions.
	/// </summary>
	private static Trade DeserializeStock(ISerializationContext context, DirectBuffer source)
	{
		StockTradeMessage msg = context.GetMessage<StockTradeMessage>();
		msg.WrapForDecode(source, context.Offset, 18, 1);
		Trade result = new Trade
		{
			Time = new DateTime(msg.Time),
			Contract = context.Contract,
			Direction = (TradeDirections)msg.Type,
			Price = context.GetDecimalPrice(msg.Price),
			Volume = context.GetDecimalVolume(msg.Volume),
			Ecn = (EcnId)msg.Ecn
		};
		context.Offset += msg.Size;
		msg.UnWrap();
		return result;
	}

	/// <summary>
	/// Reads the 17-byte futures layout; Id, Ecn and OpenInterest are not set.
	/// </summary>
	private static Trade DeserializeFuture(ISerializationContext context, DirectBuffer source)
	{
		FutTradeMessage msg = context.GetMessage<FutTradeMessage>();
		msg.WrapForDecode(source, context.Offset, 17, 1);
		Trade result = new Trade
		{
			Time = new DateTime(msg.Time),
			Contract = context.Contract,
			Direction = (TradeDirections)msg.Type,
			Price = context.GetDecimalPrice(msg.Price),
			Volume = context.GetDecimalVolume(msg.Volume)
		};
		context.Offset += msg.Size;
		msg.UnWrap();
		return result;
	}

	/// <summary>
	/// Reads the 29-byte layout, restoring the trade id and open interest as well as price and
	/// volume.
	/// </summary>
	private static Trade DeserializeRuFuture(ISerializationContext context, DirectBuffer source)
	{
		RuFutTradeMessage msg = context.GetMessage<RuFutTradeMessage>();
		msg.WrapForDecode(source, context.Offset, 29, 1);
		Trade result = new Trade
		{
			Id = msg.Id,
			Time = new DateTime(msg.Time),
			Contract = context.Contract,
			Direction = (TradeDirections)msg.Type,
			Price = context.GetDecimalPrice(msg.Price),
			Volume = context.GetDecimalVolume(msg.Volume),
			OpenInterest = context.GetDecimalVolume(msg.OI)
		};
		context.Offset += msg.Size;
		msg.UnWrap();
		return result;
	}

	/// <summary>
	/// Reads the 25-byte layout with the trade id; OpenInterest is not set.
	/// </summary>
	private static Trade DeserializeRuStock(ISerializationContext context, DirectBuffer source)
	{
		RuStockTradeMessage msg = context.GetMessage<RuStockTradeMessage>();
		msg.WrapForDecode(source, context.Offset, 25, 1);
		Trade result = new Trade
		{
			Id = msg.Id,
			Time = new DateTime(msg.Time),
			Contract = context.Contract,
			Direction = (TradeDirections)msg.Type,
			Price = context.GetDecimalPrice(msg.Price),
			Volume = context.GetDecimalVolume(msg.Volume)
		};
		context.Offset += msg.Size;
		msg.UnWrap();
		return result;
	}
	/// <summary>
	/// Decodes code 136, the Russian currency layout, also 25 bytes with the trade id.
	/// </summary>
	private static Trade DeserializeCurrency(ISerializationContext context, DirectBuffer source)
	{
		RuCurrencyTradeMessage msg = context.GetMessage<RuCurrencyTradeMessage>();
		msg.WrapForDecode(source, context.Offset, 25, 1);
		Trade result = new Trade
		{
			Id = msg.Id,
			Time = new DateTime(msg.Time),
			Contract = context.Contract,
			Direction = (TradeDirections)msg.Type,
			Price = context.GetDecimalPrice(msg.Price),
			Volume = context.GetDecimalVolume(msg.Volume)
		};
		context.Offset += msg.Size;
		msg.UnWrap();
		return result;
	}

	/// <summary>
	/// Reads the 16-byte index layout: only time and price are restored.
	/// </summary>
	private static Trade DeserializeIndex(ISerializationContext context, DirectBuffer source)
	{
		IndexTradeMessage msg = context.GetMessage<IndexTradeMessage>();
		msg.WrapForDecode(source, context.Offset, 16, 1);
		Trade result = new Trade
		{
			Time = new DateTime(msg.Time),
			Contract = context.Contract,
			Price = context.GetDecimalPrice(msg.Price)
		};
		context.Offset += msg.Size;
		msg.UnWrap();
		return result;
	}
}
