/*
 * Holds the per-contract state that serializers need to turn prices and volumes into whole-number
 * ticks and back, and to skip entities already written. The constructor sets the crypto and EU
 * stock defaults, and the Default properties fall back to the contract's own sizes otherwise.
 * CanSave and Update are used as a pair. CanSave checks an entity against LastTime or the trade
 * state, and Update then moves that state forward. The conversion methods scale by TickSize or
 * LotSize and wrap overflow errors with the contract and step size.
 */
using System.Collections.Concurrent;
using System;
using System.Collections.Generic;
using BRARIVIA.Core;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Serialization;
using Utils.Common.Collections;

sealed class ContractSerializationContext : ISerializationContext, ILastTradeContext
{
	/// <summary>
	/// Null means no override was set, so the Default properties read through to the contract.
	/// </summary>
	private decimal? tickSize, lotSize;
	/// <summary>
	/// Caches one message instance per message type, so GetMessage hands back the same object on
	/// every call.
	/// </summary>
	private readonly Dictionary<Type, ISbeMessage> messages = new();

	public ContractSerializationContext(Contract contract)
	{
		Contract = contract ?? throw new ArgumentNullException(nameof(contract));

		// Other instrument types set no override, so their defaults come from the contract.
		switch (contract.Type)
		{
			case InstrumentTypes.Crypto:
			case InstrumentTypes.CryptoFutures:
				DefaultTickSize = 0.00000001m;
				DefaultLotSize = 0.00000001m;
				break;

			case InstrumentTypes.EuStocks:
				DefaultTickSize = 0.0001m;
				DefaultLotSize = 1m;
				break;
		}
	}

	public DataStorageKey Key { get; set; }

	public Contract Contract { get; }

	public decimal DefaultTickSize
	{
		get => this.tickSize ?? Contract.TickSize;
		set => this.tickSize = value;
	}

	public decimal DefaultLotSize
	{
		get => this.lotSize ?? Contract.LotSize;
		set => this.lotSize = value;
	}

	/// <summary>
	/// These are separate from the Default properties and start at zero. Until a caller assigns
	/// them, each GetDecimalPrice or GetDecimalVolume result is 0.
	/// </summary>
	public decimal TickSize { get; set; }
	public decimal LotSize { get; set; }

	public int Offset { get; set; }
	public long LastId { get; set; }
	public DateTime LastTime { get; set; }

	/// <summary>
	/// Creates the message once per type on first use. Later calls reuse it, so state left in it
	/// carries over between uses.
	/// </summary>
	public T GetMessage<T>() where T : ISbeMessage, new() => (T)this.messages.GetOrAdd(typeof(T), _ => new T());

	/// <summary>
	/// MarketDepth is always accepted. Candles, volume candles and big trades pass only when their
	/// time is strictly later than LastTime, so an entity with an equal time is refused as a
	/// repeat. Trades are checked by CanProcessTrade.
	/// </summary>
	public bool CanSave(IEntity entity)
	{
		if (entity == null)
			throw new ArgumentNullException(nameof(entity));

		switch (entity.EntityType)
		{
			case EntityTypes.MarketDepth:
				return true;

			case EntityTypes.Trade:
				return this.CanProcessTrade((Trade)entity);

			case EntityTypes.Candle:
				// Example: with LastTime 10:00, a candle opening at 10:00 is refused and one
				// opening at 10:01 is accepted.
				return ((Candle)entity).OpenTime > LastTime;

			case EntityTypes.VolumeCandle:
				return ((VolumeCandle)entity).OpenTime > LastTime;

			case EntityTypes.BigTrade:
				return ((BigTrade)entity).Time > LastTime;

			case EntityTypes.WorkingTime:
			case EntityTypes.Exchange:
			default:
				throw new ArgumentOutOfRangeException(nameof(entity), entity.EntityType, null);
		}
	}

	/// <summary>
	/// Call this after saving an entity, so the next CanSave call compares against this entity's
	/// time.
	/// </summary>
	public void Update(IEntity entity)
	{
		if (entity == null)
			throw new ArgumentNullException(nameof(entity));

		switch (entity.EntityType)
		{
			case EntityTypes.Trade:
				this.UpdateContext((Trade)entity);
				return;

			case EntityTypes.Candle:
				LastTime = ((Candle)entity).OpenTime;
				return;

			case EntityTypes.VolumeCandle:
				LastTime = ((VolumeCandle)entity).OpenTime;
				return;

			case EntityTypes.BigTrade:
				LastTime = ((BigTrade)entity).Time;
				return;

			case EntityTypes.WorkingTime:
			case EntityTypes.Exchange:
			default:
				throw new ArgumentOutOfRangeException(nameof(entity), entity.EntityType, null);

			// Depth leaves the context unchanged, which fits CanSave accepting every depth entity.
			case EntityTypes.MarketDepth:
				return;
		}
	}

	public int GetInt32Price(decimal value)
	{
		try
		{
			// The original exception is kept as the inner exception, and the new message adds the
			// contract and the tick size in use.
			return value.ToTicksInt32(TickSize);
		}
		catch (OverflowException ex)
		{
			throw new OverflowException(
				$"The price {value} is too large to be #overted to Int32 using {Contract} and TickSize {TickSize}.",
				ex
			);
		}
	}

	public uint GetUInt32Price(decimal value)
	{
		try
		{
			return value.ToTicksUInt32(TickSize);
		}
		catch (OverflowException ex)
		{
			throw new OverflowException(
				$"The price {value} is too large to be #overted to UInt32 using {Contract} and TickSize {TickSize}.",

				ex
			);
		}
	}

	public long GetInt64Price(decimal value)
	{
		try
		{
			return value.ToTicksInt64(TickSize);
		}
		catch (OverflowException ex)
		{
			throw new OverflowException(
				$"The price {value} is too large to be #overted to Int64 using {Contract} and TickSize {TickSize}.",
				ex
			);
		}
	}

	public ulong GetUInt64Price(decimal value)
	{
		try
		{
			return value.ToTicksUInt64(TickSize);
		}
		catch (OverflowException ex)
		{
			throw new OverflowException(
				$"The price {value} is too large to be #overted to UInt64 using {Contract} and TickSize {TickSize}.",
				ex
			);
		}
	}

	public uint GetUInt32Volume(decimal value)
	{
		try
		{
			return value.ToTicksUInt32(LotSize);
		}
		catch (OverflowException ex)
		{
			throw new OverflowException(
				$"The volume {value} is too large to be #overted to UInt32 using {Contract} and LotSize {LotSize}.",
				ex
			);
		}
	}

	public ulong GetUInt64Volume(decimal value)
	{
		try
		{
			// Goes through the signed Int64 conversion and then casts the result to ulong.
			return (ulong)value.ToTicksInt64(LotSize);
		}
		catch (OverflowException ex)
		{
			throw new OverflowException(
				$"The volume {value} is too large to be #overted to UInt64 using {Contract} and LotSize {LotSize}.",
				ex
			);
		}
	}

	public int GetInt32Volume(decimal value)
	{
		try
		{
			return value.ToTicksInt32(LotSize);
		}
		catch (OverflowException ex)
		{
			throw new OverflowException(
				$"The volume {value} is too large to be #overted to Int32 using {Contract} and LotSize {LotSize}.",
				ex
			);
		}
	}

	public long GetInt64Volume(decimal value)
	{
		try
		{
			return value.ToTicksInt64(LotSize);
		}
		catch (OverflowException ex)
		{
			throw new OverflowException(
				$"The volume {value} is too large to be #overted to Int64 using {Contract} and LotSize {LotSize}.",
				ex
			);
		}
	}

	/// <summary>
	/// Turns stored ticks back into a price. Example: 12345 ticks with a TickSize of 0.01 gives
	/// 123.45.
	/// </summary>
	public decimal GetDecimalPrice(int value) => value * TickSize;
	public decimal GetDecimalPrice(uint value) => value * TickSize;
	public decimal GetDecimalPrice(long value) => value * TickSize;
	public decimal GetDecimalPrice(ulong value) => value * TickSize;

	/// <summary>
	/// Same scaling for volume. Example: 3 lots with a LotSize of 0.5 gives 1.5.
	/// </summary>
	public decimal GetDecimalVolume(uint value) => value * LotSize;
	public decimal GetDecimalVolume(ulong value) => value * LotSize;
	public decimal GetDecimalVolume(int value) => value * LotSize;
	public decimal GetDecimalVolume(long value) => value * LotSize;

}
