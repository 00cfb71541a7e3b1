/*
 * Builds localized confirmation prompts for placing, cancelling and modifying orders by filling
 * resource format strings. Direction is shortened to "B", or "S" for sell, and a type suffix ("
 * Lmt", " Stop", " TrailStop") is appended. For stop and trailing-stop orders the price shown is
 * the trigger price rather than the order price. The static overload works from a raw direction,
 * type and price, and uses a separate prompt for market orders.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;

namespace BRARIVIA.Controls.SmartDom;

public static class TradingQuestionsExtension
{
	public static string QuestionForOpenPending(this Order order)
	{
		var orderDirection = "B";
		decimal price = order.Price;
		if (order.Direction == OrderDirections.Sell)
		{
			orderDirection = "S";
		}
		// Any other order type adds no suffix and keeps order.Price, so a market order shows only
		// "B" or "S".
		if (order.Type == OrderTypes.Limit)
		{
			orderDirection += " Lmt";
		}
		else if (order.Type == OrderTypes.Stop)
		{
			orderDirection += " Stop";
			// A sell stop with Price 0 and TriggerPrice 101.5 is formatted as "S Stop" at 101.5.
			price = order.TriggerPrice;
		}
		else if (order.Type == OrderTypes.TrailingStop)
		{
			orderDirection += " TrailStop";
			price = order.TriggerPrice;
		}
		return string.Format(Strings.QuestionForOpenPending, orderDirection, price, order.QuantityToFill);
	}

	public static string QuestionForOpenPending(OrderDirections direction, OrderTypes type, decimal price)
	{
		var orderDirection = "B";
		if (direction == OrderDirections.Sell)
		{
			orderDirection = "S";
		}

		if (type == OrderTypes.Limit)
		{
			orderDirection += " Lmt";
		}
		else if (type == OrderTypes.Stop)
		{
			orderDirection += " Stop";
		}
		else if (type == OrderTypes.TrailingStop)
		{
			orderDirection += " TrailStop";
		}
		else if (type == OrderTypes.Market)
		{
			// This prompt receives the enum value itself, not the "B"/"S" code, and no price.
			return string.Format(Strings.Doyouwanttoplacemarketorder, direction);
		}

		// The short prompt has no quantity slot, unlike the order-based overload.
		return string.Format(Strings.QuestionForOpenPendingShort, orderDirection, price);
	}

	public static string QuestionForCancelPending(this Order order)
	{
		var orderTypeAndDirection = "B";
		decimal price = order.Price;
		if (order.Direction == OrderDirections.Sell)
		{
			orderTypeAndDirection = "S";
		}
		if (order.Type == OrderTypes.Limit)
		{
			orderTypeAndDirection += " Lmt";
		}
		else if (order.Type == OrderTypes.Stop)
		{
			orderTypeAndDirection += " Stop";
			price = order.TriggerPrice;
		}
		else if (order.Type == OrderTypes.TrailingStop)
		{
			orderTypeAndDirection += " TrailStop";
			price = order.TriggerPrice;
		}
		return string.Format(Strings.QuestionForCancelPending, orderTypeAndDirection, price);
	}

	/// <summary>
	/// Only the new price is formatted; the order's own fields are not read.
	/// </summary>
	public static string QuestionForModifyPending(this Order order, decimal newprice) => string.Format(Strings.Doyouwanttomodifyorder, newprice);
}
