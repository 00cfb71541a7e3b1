/*
 * Converts BigTrade records to and from SBE messages in a DirectBuffer. When writing, it picks one
 * of five message layouts from the contract's instrument type; when reading, it picks the layout
 * from the schema id. A per-contract context carries tick size, lot size, last id and last time,
 * and is stored as a 32-byte block ahead of the records. Each record holds a time and one group of
 * entries: an optional previous bid and ask, the trades, then an optional new bid and ask.
 * GetMessageSize, GetEntriesCount and Serialize must agree on layout and entry count, and decoding
 * relies on the context offset moving past each record in turn.
 */
using System;
using System.Linq;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage.Messages;
using BRARIVIA.Core.Storage.Serialization.Strategies;
using Utils.Common;

namespace BRARIVIA.Core.Storage.Serialization.Strategies;

/// <summary>
/// Stateless strategy: all per-contract state lives in the ISerializationContext passed to each
/// call, and the private helpers are static.
/// </summary>
internal sealed class BigTradeSerializerStrategy : ISbeSerializerStrategy<BigTrade>
{
	/// <summary>
	/// The returned context is what later Serialize, GetMessageSize and SerializeContext calls
	/// expect, since SerializeContext accepts only a ContractSerializationContext.
	/// </summary>
	public ISerializationContext CreateContext(Contract contract)
	{
		return new ContractSerializationContext(contract);
	}

	/// <summary>
	/// Fixed byte size of the context block; DeserializeContext decodes with the same block length
	/// of 32, so the two values must change together.
	/// </summary>
	public int GetContextSize()
	{
		return 32;
	}

	/// <summary>
	/// Encodes the context fields into the buffer at offset and returns the wrapped message. Unlike
	/// DeserializeContext, it does not move the context's Offset.
	/// </summary>
	public ISbeMessage SerializeContext(ISerializationContext context, DirectBuffer buffer, int offset)
	{
		checked
		{
			// The as-cast yields null for any other ISerializationContext implementation, and the
			// method then throws InvalidOperationException instead of writing a partial block.
			ContractSerializationContext storageContext = context as ContractSerializationContext;
			if (storageContext == null)
			{
				throw new InvalidOperationException("\u0421ontext is not " + context.GetTypeName() + "Context.");
			}
			// The message object comes from the context, so repeated calls on one context reuse it
			// rather than allocating a new one.
			TradeStorageContextMessage message = context.GetMessage<TradeStorageContextMessage>();
			message.WrapForEncode(buffer, offset);
			// Tick and lot sizes are held as decimal in the context but stored as double, so they
			// come back through a double-to-decimal conversion in DeserializeContext.
			message.TickSize = (double)storageContext.TickSize;
			message.LotSize = (double)storageContext.LotSize;
			message.LastId = storageContext.LastId;
			// Time is stored as raw DateTime ticks; new DateTime(ticks) on the read side restores
			// the instant with an Unspecified Kind.
			message.LastTime = storageContext.LastTime.Ticks;
			return message;
		}
	}

	/// <summary>
	/// Builds a fresh context for the contract from the 32-byte block at offset, then sets Offset
	/// to the first byte after that block, which is where Deserialize starts reading the first
	/// record.
	/// </summary>
	public ISerializationContext DeserializeContext(Contract contract, DirectBuffer buffer, int offset)
	{
		checked
		{
			ContractSerializationContext storageContext = new ContractSerializationContext(contract);
			TradeStorageContextMessage message = storageContext.GetMessage<TradeStorageContextMessage>();
			// Block length 32 matches GetContextSize; the fixed version argument is passed through
			// as given.
			message.WrapForDecode(buffer, offset, 32, 1);
			storageContext.TickSize = (decimal)message.TickSize;
			storageContext.LotSize = (decimal)message.LotSize;
			storageContext.LastId = message.LastId;
			storageContext.LastTime = new DateTime(message.LastTime);
			// Offset = start + encoded size. For example, a block at offset 0 whose message
			// reports Size 32 leaves Offset at 32, and each record decoded afterwards adds its own
			// size.
			storageContext.Offset = offset + message.Size;
			// Unwrapping releases the buffer from the reused message before the context is handed
			// back.
			message.UnWrap();
			return storageContext;
		}
	}

	/// <summary>
	/// Predicts the encoded size of one record as a fixed header plus a per-entry size that depends
	/// on the layout. It must choose the same layout Serialize chooses for the same contract and
	/// trade, or the buffer space reserved will not match what is written.
	/// </summary>
	public int GetMessageSize(ISerializationContext context, BigTrade trade)
	{
		checked
		{
			switch (context.Contract.Type)
			{
			case InstrumentTypes.UsStocks:
			case InstrumentTypes.EuStocks:
				// Stock layouts: 13 bytes plus 9 per entry. With a previous bid, two trades and a
				// new ask there are 4 entries, so the size is 13 + 36 = 49.
				return 13 + 9 * GetEntriesCount(trade);
			case InstrumentTypes.UsFutures:
			case InstrumentTypes.RusStocks:
			case InstrumentTypes.RusCurrency:
				// Same 9-byte entries as the stock layout, with a header one byte shorter: 4
				// entries give 12 + 36 = 48.
				return 12 + 9 * GetEntriesCount(trade);
			case InstrumentTypes.RusFutures:
			case InstrumentTypes.RusPerpetualFutures:
				// This layout's entries are 13 bytes, four more than the 9-byte layouts, matching
				// the extra OI field its trade writer fills. 4 entries give 12 + 52 = 64.
				return 12 + 13 * GetEntriesCount(trade);
			case InstrumentTypes.Crypto:
			case InstrumentTypes.CryptoFutures:
				// Uses the same open-interest test as Serialize. With 5 entries, the size is 12 +
				// 25*5 = 137 if any trade has OpenInterest above zero, otherwise 12 + 17*5 = 97.
				return (!trade.Trades.Any((Trade t) => t.OpenInterest > 0m)) ? (12 + 17 * GetEntriesCount(trade)) : (12 + 25 * GetEntriesCount(trade));
			default:
				// Unknown instrument types throw here and in Serialize, so no size is produced for
				// a record that could not be written.
				throw new ArgumentOutOfRangeException("InstrumentType", context.Contract.Type, "Unsupported instrument type");
			}
		}
	}

	/// <summary>
	/// Counts the entries one record will hold: one for each non-null quote among PrevBid, PrevAsk,
	/// NewBid and NewAsk, plus TradesCount. For example, both previous quotes, three trades and no
	/// new quotes give 5.
	/// </summary>
	private static int GetEntriesCount(BigTrade bigTrade)
	{
		int count = 0;
		checked
		{
			if (bigTrade.PrevBid != null)
			{
				count++;
			}
			if (bigTrade.PrevAsk != null)
			{
				count++;
			}
			// TradesCount must equal the number of items the Serialize methods enumerate from
			// Trades, because the group count declared up front and the number of Next() calls
			// have to match.
			count += bigTrade.TradesCount;
			if (bigTrade.NewBid != null)
			{
				count++;
			}
			if (bigTrade.NewAsk != null)
			{
				count++;
			}
			return count;
		}
	}

	/// <summary>
	/// Writes one record at offset with the layout picked by instrument type and returns the
	/// wrapped message. The case grouping mirrors GetMessageSize exactly.
	/// </summary>
	public ISbeMessage Serialize(ISerializationContext context, BigTrade trade, DirectBuffer buffer, int offset)
	{
		checked
		{
			switch (context.Contract.Type)
			{
			case InstrumentTypes.UsStocks:
			case InstrumentTypes.EuStocks:
				return SerializeStockBigTrade(context, trade, buffer, offset);
			case InstrumentTypes.UsFutures:
			case InstrumentTypes.RusStocks:
			case InstrumentTypes.RusCurrency:
				return SerializeBigTrade(context, trade, buffer, offset);
			case InstrumentTypes.RusFutures:
			case InstrumentTypes.RusPerpetualFutures:
				return SerializeRuBigTrade(context, trade, buffer, offset);
			case InstrumentTypes.Crypto:
			case InstrumentTypes.CryptoFutures:
				// A single trade with positive OpenInterest moves the whole record to the OI
				// layout; otherwise open interest is not stored at all for crypto.
				return (!trade.Trades.Any((Trade o) => o.OpenInterest > 0m)) ? SerializeCoinBigTrade(context, trade, buffer, offset) : SerializeCoinOIBigTrade(context, trade, buffer, offset);
			default:
				throw new ArgumentOutOfRangeException("InstrumentType", context.Contract.Type, "Unsupported instrument type");
			}
		}
	}

	/// <summary>
	/// Writes the layout used for UsFutures, RusStocks and RusCurrency: time, then entries with
	/// 32-bit price and volume and no open interest.
	/// </summary>
	private static ISbeMessage SerializeBigTrade(ISerializationContext context, BigTrade bigTrade, DirectBuffer buffer, int offset)
	{
		checked
		{
			BigTradeMessage message = context.GetMessage<BigTradeMessage>();
			// Encoding starts at the caller's offset; the caller is responsible for reserving
			// GetMessageSize bytes there.
			message.WrapForEncode(buffer, offset);
			message.Time = bigTrade.Time.Ticks;
			// The group count is fixed here, before any entry is written, and each WriteEntry call
			// advances the group with Next().
			BigTradeMessage.EntriesGroup entriesGroup = message.EntriesCount(GetEntriesCount(bigTrade));
			// Entry order is PrevBid, PrevAsk, trades in enumeration order, NewBid, NewAsk. The
			// decoder dispatches on each entry's Type, so quotes are placed by type, while trades
			// are added in the order read.
			if (bigTrade.PrevBid != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.PrevBid, bigTrade.PrevBid);
			}
			if (bigTrade.PrevAsk != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.PrevAsk, bigTrade.PrevAsk);
			}
			foreach (Trade trade in bigTrade.Trades)
			{
				WriteEntry(context, entriesGroup, trade);
			}
			if (bigTrade.NewBid != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.NewBid, bigTrade.NewBid);
			}
			if (bigTrade.NewAsk != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.NewAsk, bigTrade.NewAsk);
			}
			return message;
		}
	}

	/// <summary>
	/// Writes one quote entry, tagged with the caller's type, with price and volume converted to
	/// 32-bit integers by the context.
	/// </summary>
	private static void WriteEntry(ISerializationContext context, BigTradeMessage.EntriesGroup entries, BigTradeDataTypes type, MarketDepth depth)
	{
		checked
		{
			// Next() moves to the following slot in the group, so each call to this method uses
			// exactly one of the entries counted by GetEntriesCount.
			BigTradeMessage.EntriesGroup entriesGroup = entries.Next();
			entriesGroup.Type = type;
			entriesGroup.Price = context.GetUInt32Price(depth.Price);
			entriesGroup.Volume = context.GetUInt32Volume(depth.Volume);
		}
	}

	/// <summary>
	/// Writes one trade entry. Buy maps to BigTradeDataTypes.Buy and every other direction maps to
	/// Sell.
	/// </summary>
	private static void WriteEntry(ISerializationContext context, BigTradeMessage.EntriesGroup entries, Trade trade)
	{
		checked
		{
			BigTradeMessage.EntriesGroup entriesGroup = entries.Next();
			entriesGroup.Type = ((trade.Direction == TradeDirections.Buy) ? BigTradeDataTypes.Buy : BigTradeDataTypes.Sell);
			entriesGroup.Price = context.GetUInt32Price(trade.Price);
			entriesGroup.Volume = context.GetUInt32Volume(trade.Volume);
		}
	}

	/// <summary>
	/// Layout for RusFutures and RusPerpetualFutures. It has the same entry order as
	/// SerializeBigTrade, but its trade entries also carry open interest.
	/// </summary>
	private static ISbeMessage SerializeRuBigTrade(ISerializationContext context, BigTrade bigTrade, DirectBuffer buffer, int offset)
	{
		checked
		{
			RuBigTradeMessage message = context.GetMessage<RuBigTradeMessage>();
			message.WrapForEncode(buffer, offset);
			message.Time = bigTrade.Time.Ticks;
			// The count includes quote entries, although only trade entries set the OI field in
			// this layout.
			RuBigTradeMessage.EntriesGroup entriesGroup = message.EntriesCount(GetEntriesCount(bigTrade));
			if (bigTrade.PrevBid != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.PrevBid, bigTrade.PrevBid);
			}
			if (bigTrade.PrevAsk != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.PrevAsk, bigTrade.PrevAsk);
			}
			foreach (Trade trade in bigTrade.Trades)
			{
				WriteEntry(context, entriesGroup, trade);
			}
			if (bigTrade.NewBid != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.NewBid, bigTrade.NewBid);
			}
			if (bigTrade.NewAsk != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.NewAsk, bigTrade.NewAsk);
			}
			return message;
		}
	}

	/// <summary>
	/// Quote entries in this layout leave OI unset; only price, volume and type are written.
	/// </summary>
	private static void WriteEntry(ISerializationContext context, RuBigTradeMessage.EntriesGroup entries, BigTradeDataTypes type, MarketDepth depth)
	{
		checked
		{
			RuBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
			entriesGroup.Type = type;
			entriesGroup.Price = context.GetUInt32Price(depth.Price);
			entriesGroup.Volume = context.GetUInt32Volume(depth.Volume);
		}
	}

	/// <summary>
	/// Same as the other 32-bit trade writers, plus open interest.
	/// </summary>
	private static void WriteEntry(ISerializationContext context, RuBigTradeMessage.EntriesGroup entries, Trade trade)
	{
		checked
		{
			RuBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
			entriesGroup.Type = ((trade.Direction == TradeDirections.Buy) ? BigTradeDataTypes.Buy : BigTradeDataTypes.Sell);
			entriesGroup.Price = context.GetUInt32Price(trade.Price);
			entriesGroup.Volume = context.GetUInt32Volume(trade.Volume);
			// Open interest goes through the volume conversion rather than a separate scale, and
			// ReadTrade reverses it with GetDecimalVolume.
			entriesGroup.OI = context.GetUInt32Volume(trade.OpenInterest);
		}
	}

	/// <summary>
	/// Crypto layout used when no trade has positive open interest. Prices and volumes are 64-bit
	/// here, unlike the 32-bit stock, futures and Russian layouts.
	/// </summary>
	private static ISbeMessage SerializeCoinBigTrade(ISerializationContext context, BigTrade bigTrade, DirectBuffer buffer, int offset)
	{
		checked
		{
			CoinBigTradeMessage message = context.GetMessage<CoinBigTradeMessage>();
			message.WrapForEncode(buffer, offset);
			message.Time = bigTrade.Time.Ticks;
			// The entry order and count rules are the same as in SerializeBigTrade.
			CoinBigTradeMessage.EntriesGroup entriesGroup = message.EntriesCount(GetEntriesCount(bigTrade));
			if (bigTrade.PrevBid != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.PrevBid, bigTrade.PrevBid);
			}
			if (bigTrade.PrevAsk != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.PrevAsk, bigTrade.PrevAsk);
			}
			foreach (Trade trade in bigTrade.Trades)
			{
				WriteEntry(context, entriesGroup, trade);
			}
			if (bigTrade.NewBid != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.NewBid, bigTrade.NewBid);
			}
			if (bigTrade.NewAsk != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.NewAsk, bigTrade.NewAsk);
			}
			return message;
		}
	}

	/// <summary>
	/// Quote entry with 64-bit price and volume.
	/// </summary>
	private static void WriteEntry(ISerializationContext context, CoinBigTradeMessage.EntriesGroup entries, BigTradeDataTypes type, MarketDepth depth)
	{
		checked
		{
			CoinBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
			entriesGroup.Type = type;
			entriesGroup.Price = context.GetUInt64Price(depth.Price);
			entriesGroup.Volume = context.GetUInt64Volume(depth.Volume);
		}
	}

	/// <summary>
	/// Trade entry with 64-bit price and volume; open interest is not stored in this layout.
	/// </summary>
	private static void WriteEntry(ISerializationContext context, CoinBigTradeMessage.EntriesGroup entries, Trade trade)
	{
		checked
		{
			CoinBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
			entriesGroup.Type = ((trade.Direction == TradeDirections.Buy) ? BigTradeDataTypes.Buy : BigTradeDataTypes.Sell);
			entriesGroup.Price = context.GetUInt64Price(trade.Price);
			entriesGroup.Volume = context.GetUInt64Volume(trade.Volume);
		}
	}

	/// <summary>
	/// Stock layout: like SerializeBigTrade, plus the ECN id in the header.
	/// </summary>
	private static ISbeMessage SerializeStockBigTrade(ISerializationContext context, BigTrade bigTrade, DirectBuffer buffer, int offset)
	{
		checked
		{
			StockBigTradeMessage message = context.GetMessage<StockBigTradeMessage>();
			message.WrapForEncode(buffer, offset);
			message.Time = bigTrade.Time.Ticks;
			// The ECN enum is narrowed to a byte inside a checked block, so a value outside 0 to
			// 255 throws OverflowException instead of being truncated.
			message.Ecn = (byte)bigTrade.Ecn;
			StockBigTradeMessage.EntriesGroup entriesGroup = message.EntriesCount(GetEntriesCount(bigTrade));
			if (bigTrade.PrevBid != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.PrevBid, bigTrade.PrevBid);
			}
			if (bigTrade.PrevAsk != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.PrevAsk, bigTrade.PrevAsk);
			}
			foreach (Trade trade in bigTrade.Trades)
			{
				WriteEntry(context, entriesGroup, trade);
			}
			if (bigTrade.NewBid != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.NewBid, bigTrade.NewBid);
			}
			if (bigTrade.NewAsk != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.NewAsk, bigTrade.NewAsk);
			}
			return message;
		}
	}

	/// <summary>
	/// Quote entry with 32-bit price and volume.
	/// </summary>
	private static void WriteEntry(ISerializationContext context, StockBigTradeMessage.EntriesGroup entries, BigTradeDataTypes type, MarketDepth depth)
	{
		checked
		{
			StockBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
			entriesGroup.Type = type;
			entriesGroup.Price = context.GetUInt32Price(depth.Price);
			entriesGroup.Volume = context.GetUInt32Volume(depth.Volume);
		}
	}

	/// <summary>
	/// Trade entry with 32-bit price and volume; there is no open-interest field.
	/// </summary>
	private static void WriteEntry(ISerializationContext context, StockBigTradeMessage.EntriesGroup entries, Trade trade)
	{
		checked
		{
			StockBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
			entriesGroup.Type = ((trade.Direction == TradeDirections.Buy) ? BigTradeDataTypes.Buy : BigTradeDataTypes.Sell);
			entriesGroup.Price = context.GetUInt32Price(trade.Price);
			entriesGroup.Volume = context.GetUInt32Volume(trade.Volume);
		}
	}

	/// <summary>
	/// Crypto layout chosen when at least one trade has positive open interest. It uses 64-bit
	/// prices and volumes plus a per-trade open-interest value.
	/// </summary>
	private static ISbeMessage SerializeCoinOIBigTrade(ISerializationContext context, BigTrade bigTrade, DirectBuffer buffer, int offset)
	{
		checked
		{
			CoinOIBigTradeMessage message = context.GetMessage<CoinOIBigTradeMessage>();
			message.WrapForEncode(buffer, offset);
			message.Time = bigTrade.Time.Ticks;
			// The entry order and count rules are the same as in SerializeBigTrade.
			CoinOIBigTradeMessage.EntriesGroup entriesGroup = message.EntriesCount(GetEntriesCount(bigTrade));
			if (bigTrade.PrevBid != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.PrevBid, bigTrade.PrevBid);
			}
			if (bigTrade.PrevAsk != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.PrevAsk, bigTrade.PrevAsk);
			}
			foreach (Trade trade in bigTrade.Trades)
			{
				WriteEntry(context, entriesGroup, trade);
			}
			if (bigTrade.NewBid != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.NewBid, bigTrade.NewBid);
			}
			if (bigTrade.NewAsk != null)
			{
				WriteEntry(context, entriesGroup, BigTradeDataTypes.NewAsk, bigTrade.NewAsk);
			}
			return message;
		}
	}

	/// <summary>
	/// Quote entry with 64-bit price and volume; open interest is left unset.
	/// </summary>
	private static void WriteEntry(ISerializationContext context, CoinOIBigTradeMessage.EntriesGroup entries, BigTradeDataTypes type, MarketDepth depth)
	{
		checked
		{
			CoinOIBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
			entriesGroup.Type = type;
			entriesGroup.Price = context.GetUInt64Price(depth.Price);
			entriesGroup.Volume = context.GetUInt64Volume(depth.Volume);
		}
	}

	/// <summary>
	/// Trade entry that also records open interest.
	/// </summary>
	private static void WriteEntry(ISerializationContext context, CoinOIBigTradeMessage.EntriesGroup entries, Trade trade)
	{
		checked
		{
			CoinOIBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
			entriesGroup.Type = ((trade.Direction == TradeDirections.Buy) ? BigTradeDataTypes.Buy : BigTradeDataTypes.Sell);
			entriesGroup.Price = context.GetUInt64Price(trade.Price);
			entriesGroup.Volume = context.GetUInt64Volume(trade.Volume);
			// Open interest is stored as a plain double, not scaled through the context as in the
			// Russian layout, and ReadTrade casts it straight back to decimal.
			entriesGroup.OpenInterest = (double)trade.OpenInterest;
		}
	}

	/// <summary>
	/// Decodes one record at context.Offset using the layout named by schemaId and advances
	/// context.Offset past it. DeserializeContext must have set the starting Offset first.
	/// </summary>
	public BigTrade Deserialize(ISerializationContext context, int schemaId, DirectBuffer buffer)
	{
		checked
		{
			// Schema ids map to layouts: 110 is the generic layout, 111 is crypto without OI, 112
			// is the Russian layout with OI, 113 is stocks and 114 is crypto with OI. Any other id
			// throws.
			switch (schemaId)
			{
			case 110:
				return DeserializeBigTrade(context, buffer);
			case 112:
				return DeserializeRuBigTrade(context, buffer);
			case 111:
				return DeserializeCoinBigTrade(context, buffer);
			case 113:
				return DeserializeStockBigTrade(context, buffer);
			case 114:
				return DeserializeCoinOIBigTrade(context, buffer);
			default:
				throw new ArgumentOutOfRangeException("schemaId", schemaId, "SchemaId mismatch");
			}
		}
	}

	/// <summary>
	/// Decodes the generic 32-bit layout into a new BigTrade, rebuilding the quotes and trades from
	/// the entry group.
	/// </summary>
	private static BigTrade DeserializeBigTrade(ISerializationContext context, DirectBuffer buffer)
	{
		checked
		{
			BigTradeMessage message = context.GetMessage<BigTradeMessage>();
			// Block length and version come from the message object itself, and reading starts at
			// the offset left by the previous decode or by DeserializeContext.
			message.WrapForDecode(buffer, context.Offset, message.BlockLength, message.SchemaVersion);
			BigTrade trade = new BigTrade
			{
				Time = new DateTime(message.Time)
			};
			// Entries are read until the group's own count is used up, so an empty group yields a
			// BigTrade with only its time set.
			BigTradeMessage.EntriesGroup entries = message.Entries;
			while (entries.HasNext)
			{
				BigTradeMessage.EntriesGroup entriesGroup = entries.Next();
				// Each entry is routed by its Type. A repeated quote type overwrites the earlier
				// value, and an unrecognised type throws, leaving Offset unchanged.
				switch (entriesGroup.Type)
				{
				case BigTradeDataTypes.Buy:
				case BigTradeDataTypes.Sell:
				// Entries typed None are still read as trades; their direction comes from the same
				// enum cast as Buy and Sell.
				case BigTradeDataTypes.None:
					trade.AddTrade(ReadTrade(context, entriesGroup));
					break;
				case BigTradeDataTypes.PrevBid:
					// Bid types become Bid depth entries and ask types become Ask depth entries.
					// Whether a quote is previous or new is kept only by which BigTrade property
					// receives it.
					trade.PrevBid = ReadDepth(context, entriesGroup, MarketDataTypes.Bid);
					break;
				case BigTradeDataTypes.PrevAsk:
					trade.PrevAsk = ReadDepth(context, entriesGroup, MarketDataTypes.Ask);
					break;
				case BigTradeDataTypes.NewBid:
					trade.NewBid = ReadDepth(context, entriesGroup, MarketDataTypes.Bid);
					break;
				case BigTradeDataTypes.NewAsk:
					trade.NewAsk = ReadDepth(context, entriesGroup, MarketDataTypes.Ask);
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
			}
			// Offset must advance by the decoded size so the next Deserialize call starts at the
			// following record.
			context.Offset += message.Size;
			message.UnWrap();
			return trade;
		}
	}

	/// <summary>
	/// Rebuilds a quote from a 32-bit entry, converting price and volume back to decimal through
	/// the context and tagging it with the context's contract.
	/// </summary>
	private static MarketDepth ReadDepth(ISerializationContext context, BigTradeMessage.EntriesGroup entry, MarketDataTypes type)
	{
		checked
		{
			MarketDepth result = new MarketDepth
			{
				Contract = context.Contract,
				Type = type,
				Price = context.GetDecimalPrice(entry.Price),
				Volume = context.GetDecimalVolume(entry.Volume)
			};
			return result;
		}
	}

	/// <summary>
	/// Rebuilds a trade. Direction is a direct cast of the entry Type, so the two enums must share
	/// numeric values for Buy and Sell.
	/// </summary>
	private static Trade ReadTrade(ISerializationContext context, BigTradeMessage.EntriesGroup entry)
	{
		Trade trade = new Trade();
		trade.Contract = context.Contract;
		trade.Direction = (TradeDirections)entry.Type;
		trade.Price = context.GetDecimalPrice(entry.Price);
		trade.Volume = context.GetDecimalVolume(entry.Volume);
		return trade;
	}

	/// <summary>
	/// Decodes the Russian layout. It matches DeserializeBigTrade except that its trades carry open
	/// interest.
	/// </summary>
	private static BigTrade DeserializeRuBigTrade(ISerializationContext context, DirectBuffer buffer)
	{
		checked
		{
			RuBigTradeMessage message = context.GetMessage<RuBigTradeMessage>();
			message.WrapForDecode(buffer, context.Offset, message.BlockLength, message.SchemaVersion);
			BigTrade trade = new BigTrade
			{
				Time = new DateTime(message.Time)
			};
			RuBigTradeMessage.EntriesGroup entries = message.Entries;
			while (entries.HasNext)
			{
				RuBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
				switch (entriesGroup.Type)
				{
				case BigTradeDataTypes.Buy:
				case BigTradeDataTypes.Sell:
				case BigTradeDataTypes.None:
					trade.AddTrade(ReadTrade(context, entriesGroup));
					break;
				case BigTradeDataTypes.PrevBid:
					trade.PrevBid = ReadDepth(context, entriesGroup, MarketDataTypes.Bid);
					break;
				case BigTradeDataTypes.PrevAsk:
					trade.PrevAsk = ReadDepth(context, entriesGroup, MarketDataTypes.Ask);
					break;
				case BigTradeDataTypes.NewBid:
					trade.NewBid = ReadDepth(context, entriesGroup, MarketDataTypes.Bid);
					break;
				case BigTradeDataTypes.NewAsk:
					trade.NewAsk = ReadDepth(context, entriesGroup, MarketDataTypes.Ask);
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
			}
			context.Offset += message.Size;
			message.UnWrap();
			return trade;
		}
	}

	/// <summary>
	/// Same quote rebuild as the other 32-bit layouts.
	/// </summary>
	private static MarketDepth ReadDepth(ISerializationContext context, RuBigTradeMessage.EntriesGroup entry, MarketDataTypes type)
	{
		checked
		{
			MarketDepth result = new MarketDepth
			{
				Contract = context.Contract,
				Type = type,
				Price = context.GetDecimalPrice(entry.Price),
				Volume = context.GetDecimalVolume(entry.Volume)
			};
			return result;
		}
	}

	/// <summary>
	/// Trade rebuild that also restores open interest.
	/// </summary>
	private static Trade ReadTrade(ISerializationContext context, RuBigTradeMessage.EntriesGroup entry)
	{
		Trade trade = new Trade();
		trade.Contract = context.Contract;
		trade.Direction = (TradeDirections)entry.Type;
		trade.Price = context.GetDecimalPrice(entry.Price);
		trade.Volume = context.GetDecimalVolume(entry.Volume);
		// Reverses the write side's volume-based conversion of open interest.
		trade.OpenInterest = context.GetDecimalVolume(entry.OI);
		return trade;
	}

	/// <summary>
	/// Decodes the crypto layout without open interest, with 64-bit prices and volumes.
	/// </summary>
	private static BigTrade DeserializeCoinBigTrade(ISerializationContext context, DirectBuffer buffer)
	{
		checked
		{
			CoinBigTradeMessage message = context.GetMessage<CoinBigTradeMessage>();
			message.WrapForDecode(buffer, context.Offset, message.BlockLength, message.SchemaVersion);
			BigTrade trade = new BigTrade
			{
				Time = new DateTime(message.Time)
			};
			CoinBigTradeMessage.EntriesGroup entries = message.Entries;
			while (entries.HasNext)
			{
				CoinBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
				switch (entriesGroup.Type)
				{
				case BigTradeDataTypes.Buy:
				case BigTradeDataTypes.Sell:
				case BigTradeDataTypes.None:
					trade.AddTrade(ReadTrade(context, entriesGroup));
					break;
				case BigTradeDataTypes.PrevBid:
					trade.PrevBid = ReadDepth(context, entriesGroup, MarketDataTypes.Bid);
					break;
				case BigTradeDataTypes.PrevAsk:
					trade.PrevAsk = ReadDepth(context, entriesGroup, MarketDataTypes.Ask);
					break;
				case BigTradeDataTypes.NewBid:
					trade.NewBid = ReadDepth(context, entriesGroup, MarketDataTypes.Bid);
					break;
				case BigTradeDataTypes.NewAsk:
					trade.NewAsk = ReadDepth(context, entriesGroup, MarketDataTypes.Ask);
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
			}
			context.Offset += message.Size;
			message.UnWrap();
			return trade;
		}
	}

	/// <summary>
	/// Quote rebuild from 64-bit fields through the same context conversions.
	/// </summary>
	private static MarketDepth ReadDepth(ISerializationContext context, CoinBigTradeMessage.EntriesGroup entry, MarketDataTypes type)
	{
		checked
		{
			MarketDepth result = new MarketDepth
			{
				Contract = context.Contract,
				Type = type,
				Price = context.GetDecimalPrice(entry.Price),
				Volume = context.GetDecimalVolume(entry.Volume)
			};
			return result;
		}
	}

	/// <summary>
	/// Trade rebuild from 64-bit fields; OpenInterest keeps its default because this layout does
	/// not store it.
	/// </summary>
	private static Trade ReadTrade(ISerializationContext context, CoinBigTradeMessage.EntriesGroup entry)
	{
		Trade trade = new Trade();
		trade.Contract = context.Contract;
		trade.Direction = (TradeDirections)entry.Type;
		trade.Price = context.GetDecimalPrice(entry.Price);
		trade.Volume = context.GetDecimalVolume(entry.Volume);
		return trade;
	}

	/// <summary>
	/// Decodes the stock layout, which also restores the ECN id from the header.
	/// </summary>
	private static BigTrade DeserializeStockBigTrade(ISerializationContext context, DirectBuffer buffer)
	{
		checked
		{
			StockBigTradeMessage message = context.GetMessage<StockBigTradeMessage>();
			message.WrapForDecode(buffer, context.Offset, message.BlockLength, message.SchemaVersion);
			// The stored byte is cast back to EcnId with no range check.
			BigTrade trade = new BigTrade
			{
				Time = new DateTime(message.Time),
				Ecn = (EcnId)message.Ecn
			};
			StockBigTradeMessage.EntriesGroup entries = message.Entries;
			while (entries.HasNext)
			{
				StockBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
				switch (entriesGroup.Type)
				{
				case BigTradeDataTypes.Buy:
				case BigTradeDataTypes.Sell:
				case BigTradeDataTypes.None:
					trade.AddTrade(ReadTrade(context, entriesGroup));
					break;
				case BigTradeDataTypes.PrevBid:
					trade.PrevBid = ReadDepth(context, entriesGroup, MarketDataTypes.Bid);
					break;
				case BigTradeDataTypes.PrevAsk:
					trade.PrevAsk = ReadDepth(context, entriesGroup, MarketDataTypes.Ask);
					break;
				case BigTradeDataTypes.NewBid:
					trade.NewBid = ReadDepth(context, entriesGroup, MarketDataTypes.Bid);
					break;
				case BigTradeDataTypes.NewAsk:
					trade.NewAsk = ReadDepth(context, entriesGroup, MarketDataTypes.Ask);
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
			}
			context.Offset += message.Size;
			message.UnWrap();
			return trade;
		}
	}

	/// <summary>
	/// Quote rebuild for the stock layout.
	/// </summary>
	private static MarketDepth ReadDepth(ISerializationContext context, StockBigTradeMessage.EntriesGroup entry, MarketDataTypes type)
	{
		checked
		{
			MarketDepth result = new MarketDepth
			{
				Contract = context.Contract,
				Type = type,
				Price = context.GetDecimalPrice(entry.Price),
				Volume = context.GetDecimalVolume(entry.Volume)
			};
			return result;
		}
	}

	/// <summary>
	/// Trade rebuild for the stock layout; there is no open-interest field to read.
	/// </summary>
	private static Trade ReadTrade(ISerializationContext context, StockBigTradeMessage.EntriesGroup entry)
	{
		Trade trade = new Trade();
		trade.Contract = context.Contract;
		trade.Direction = (TradeDirections)entry.Type;
		trade.Price = context.GetDecimalPrice(entry.Price);
		trade.Volume = context.GetDecimalVolume(entry.Volume);
		return trade;
	}

	/// <summary>
	/// Decodes the crypto layout with open interest, using 64-bit prices and volumes.
	/// </summary>
	private static BigTrade DeserializeCoinOIBigTrade(ISerializationContext context, DirectBuffer buffer)
	{
		checked
		{
			CoinOIBigTradeMessage message = context.GetMessage<CoinOIBigTradeMessage>();
			message.WrapForDecode(buffer, context.Offset, message.BlockLength, message.SchemaVersion);
			BigTrade trade = new BigTrade
			{
				Time = new DateTime(message.Time)
			};
			CoinOIBigTradeMessage.EntriesGroup entries = message.Entries;
			while (entries.HasNext)
			{
				CoinOIBigTradeMessage.EntriesGroup entriesGroup = entries.Next();
				switch (entriesGroup.Type)
				{
				case BigTradeDataTypes.Buy:
				case BigTradeDataTypes.Sell:
				case BigTradeDataTypes.None:
					trade.AddTrade(ReadTrade(context, entriesGroup));
					break;
				case BigTradeDataTypes.PrevBid:
					trade.PrevBid = ReadDepth(context, entriesGroup, MarketDataTypes.Bid);
					break;
				case BigTradeDataTypes.PrevAsk:
					trade.PrevAsk = ReadDepth(context, entriesGroup, MarketDataTypes.Ask);
					break;
				case BigTradeDataTypes.NewBid:
					trade.NewBid = ReadDepth(context, entriesGroup, MarketDataTypes.Bid);
					break;
				case BigTradeDataTypes.NewAsk:
					trade.NewAsk = ReadDepth(context, entriesGroup, MarketDataTypes.Ask);
					break;
				default:
					// Unlike the other decoders, this one puts the offending Type value into the
					// exception.
					throw new ArgumentOutOfRangeException("Type", entriesGroup.Type, null);
				}
			}
			context.Offset += message.Size;
			message.UnWrap();
			return trade;
		}
	}

	/// <summary>
	/// Quote rebuild from 64-bit fields.
	/// </summary>
	private static MarketDepth ReadDepth(ISerializationContext context, CoinOIBigTradeMessage.EntriesGroup entry, MarketDataTypes type)
	{
		checked
		{
			MarketDepth result = new MarketDepth
			{
				Contract = context.Contract,
				Type = type,
				Price = context.GetDecimalPrice(entry.Price),
				Volume = context.GetDecimalVolume(entry.Volume)
			};
			return result;
		}
	}

	/// <summary>
	/// Trade rebuild that restores open interest from the stored double.
	/// </summary>
	private static Trade ReadTrade(ISerializationContext context, CoinOIBigTradeMessage.EntriesGroup entry)
	{
		Trade trade = new Trade();
		trade.Contract = context.Contract;
		trade.Direction = (TradeDirections)entry.Type;
		trade.Price = context.GetDecimalPrice(entry.Price);
		trade.Volume = context.GetDecimalVolume(entry.Volume);
		// Casting a double to decimal in a checked block throws OverflowException if the stored
		// value is outside decimal's range.
		trade.OpenInterest = (decimal)entry.OpenInterest;
		return trade;
	}
}
