/*
 * Extension methods that convert between OBVENO.DataFeedsCore enums and StockSharp message enums
 * and types, one switch per conversion. Most conversions map one to one and throw
 * ArgumentOutOfRangeException for any value they do not list. A few collapse several inputs into
 * one output, so a round trip through a pair of opposite conversions does not always return the
 * starting value. The two builders at the end copy price, volume and time from StockSharp level 1
 * changes or quotes into MarketDepth records.
 */
using System;
using OBVENO.DataFeedsCore;
using StockSharp.Logging;
using StockSharp.Messages;
using Utils.Common.Collections;
using Utils.Common.Logging;

namespace BRARIVIA.Crypto;

internal static class EnumMappingExtensions
{
	/// <summary>
	/// Only depth, trade and level 1 subscriptions have a counterpart; any other SubscriptionType
	/// throws.
	/// </summary>
	public static MarketDataTypes ToMarketDataTypes(this SubscriptionType type)
	{
		switch (type)
		{
		case SubscriptionType.MarketDepth:
			return MarketDataTypes.MarketDepth;
		case SubscriptionType.Trade:
			return MarketDataTypes.Trades;
		case SubscriptionType.Level1:
			return MarketDataTypes.Level1;
		default:
			throw new ArgumentOutOfRangeException((EmbeddedTextResolver.GetString(-1261791278)), type, null);
		}
	}

	public static Sides ToSides(this OrderDirections direction)
	{
		switch (direction)
		{
		case OrderDirections.Buy:
			return Sides.Buy;
		case OrderDirections.Sell:
			return Sides.Sell;
		default:
			throw new ArgumentOutOfRangeException((EmbeddedTextResolver.GetString(-1261791449)), direction, null);
		}
	}

	/// <summary>
	/// Stop and StopLimit both become Conditional. The reverse conversion below turns Conditional
	/// back into Stop, so StopLimit does not survive a round trip.
	/// </summary>
	public static StockSharp.Messages.OrderTypes ToObvenoOrderTypes(this OBVENO.DataFeedsCore.OrderTypes type)
	{
		switch (type)
		{
		case OBVENO.DataFeedsCore.OrderTypes.Limit:
			return StockSharp.Messages.OrderTypes.Limit;
		case OBVENO.DataFeedsCore.OrderTypes.Market:
			return StockSharp.Messages.OrderTypes.Market;
		case OBVENO.DataFeedsCore.OrderTypes.Stop:
		case OBVENO.DataFeedsCore.OrderTypes.StopLimit:
			return StockSharp.Messages.OrderTypes.Conditional;
		default:
			throw new ArgumentOutOfRangeException((EmbeddedTextResolver.GetString(-1261791444)), type, null);
		}
	}

	/// <summary>
	/// Conditional always maps back to Stop; any StockSharp order type other than these three
	/// throws.
	/// </summary>
	public static OBVENO.DataFeedsCore.OrderTypes ToObvenoOrderTypes(this StockSharp.Messages.OrderTypes type)
	{
		switch (type)
		{
		case StockSharp.Messages.OrderTypes.Limit:
			return OBVENO.DataFeedsCore.OrderTypes.Limit;
		case StockSharp.Messages.OrderTypes.Market:
			return OBVENO.DataFeedsCore.OrderTypes.Market;
		case StockSharp.Messages.OrderTypes.Conditional:
			return OBVENO.DataFeedsCore.OrderTypes.Stop;
		default:
			throw new ArgumentOutOfRangeException((EmbeddedTextResolver.GetString(-1261791439)), type, null);
		}
	}

	/// <summary>
	/// None and Done both become Done, so the two cannot be told apart after conversion.
	/// </summary>
	public static OBVENO.DataFeedsCore.OrderStates ToObvenoOrderStates(this StockSharp.Messages.OrderStates state)
	{
		switch (state)
		{
		case StockSharp.Messages.OrderStates.None:
		case StockSharp.Messages.OrderStates.Done:
			return OBVENO.DataFeedsCore.OrderStates.Done;
		case StockSharp.Messages.OrderStates.Pending:
			return OBVENO.DataFeedsCore.OrderStates.Pending;
		case StockSharp.Messages.OrderStates.Failed:
			return OBVENO.DataFeedsCore.OrderStates.Failed;
		case StockSharp.Messages.OrderStates.Active:
			return OBVENO.DataFeedsCore.OrderStates.Active;
		default:
			throw new ArgumentOutOfRangeException((EmbeddedTextResolver.GetString(-1261791482)), state, null);
		}
	}

	public static OrderDirections ToObvenoOrderDirections(this Sides side)
	{
		switch (side)
		{
		case Sides.Buy:
			return OrderDirections.Buy;
		case Sides.Sell:
			return OrderDirections.Sell;
		default:
			throw new ArgumentOutOfRangeException((EmbeddedTextResolver.GetString(-1261791477)), side, null);
		}
	}

	/// <summary>
	/// A null side yields Between instead of throwing. A non-null side other than Buy or Sell still
	/// throws.
	/// </summary>
	public static TradeDirection ToTradeDirection(this Sides? side)
	{
		if (side == null)
		{
			return TradeDirection.Between;
		}
		switch (side.GetValueOrDefault())
		{
		case Sides.Buy:
			return TradeDirection.Buy;
		case Sides.Sell:
			return TradeDirection.Sell;
		default:
			throw new ArgumentOutOfRangeException((EmbeddedTextResolver.GetString(-1261791472)), side, null);
		}
	}

	/// <summary>
	/// OriginSide takes priority when it is set. Otherwise the tick flag decides: IsUpTick true
	/// gives Buy, false gives Sell, and null gives Between. For example, OriginSide null with
	/// IsUpTick false yields Sell.
	/// </summary>
	public static TradeDirection ToTradeDirectionFromMessage(this ExecutionMessage message)
	{
		return message.OriginSide == null ? ((message.IsUpTick == null) ? TradeDirection.Between : ((message.IsUpTick == true) ? TradeDirection.Buy : TradeDirection.Sell)) : message.OriginSide.ToTradeDirection();
	}

	/// <summary>
	/// Price is read with the Changes indexer, so the message must contain priceField. Volume falls
	/// back to 1 when the lookup for volumeField yields null.
	/// </summary>
	public static MarketDepth ToMarketDepthFromLevel1(this Level1ChangeMessage message, MarketDataType type, DateTime time, Level1Fields priceField, Level1Fields volumeField)
	{
		return new MarketDepth
		{
			Type = type,
			Time = time,
			Price = (decimal)message.Changes[priceField],
			Volume = ((decimal?)message.Changes.TryGetValue(volumeField) ?? 1m)
		};
	}

	/// <summary>
	/// Copies the quote's price and volume as they are, and attaches the given security, data type
	/// and time.
	/// </summary>
	public static MarketDepth ToMarketDepthFromQuote(this StockSharp.Messages.QuoteChange quote, Security security, DateTime time, MarketDataType type)
	{
		return new MarketDepth
		{
			Security = security,
			Type = type,
			Time = time,
			Price = quote.Price,
			Volume = quote.Volume
		};
	}

	/// <summary>
	/// None maps to Inherit, so the level comes from the parent logger, and Debug maps to Verbose;
	/// the other levels match by name.
	/// </summary>
	public static LogLevels ToLogLevels(this LoggingLevel level)
	{
		switch (level)
		{
		case LoggingLevel.None:
			return LogLevels.Inherit;
		case LoggingLevel.Debug:
			return LogLevels.Verbose;
		case LoggingLevel.Info:
			return LogLevels.Info;
		case LoggingLevel.Warn:
			return LogLevels.Warning;
		case LoggingLevel.Error:
			return LogLevels.Error;
		default:
			throw new ArgumentOutOfRangeException((EmbeddedTextResolver.GetString(-1261791387)), level, null);
		}
	}
}
