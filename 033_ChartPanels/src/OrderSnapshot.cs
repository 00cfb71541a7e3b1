/*
 * Editable view model that mirrors the fields of an Order. ApplyModel copies each order field into
 * the matching property and substitutes fixed defaults when the order is null. Each setter stores
 * the value and raises PropertyChanged only if it differs from the current one. The property names
 * passed to RaisePropertyChanged come from EmbeddedStringLoader.Lookup.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;

[ClassFeature]
internal sealed class OrderSnapshot : EditableViewModel<Order>
{
	[FieldDescription]
	private string? accountId;

	[FieldDescription]
	private string? securityId;

	[FieldDescription]
	private OrderDirections direction;

	[FieldDescription]
	private OrderTypes type;

	[FieldDescription]
	private decimal price;

	[FieldDescription]
	private decimal triggerPrice;

	[FieldDescription]
	private decimal quantityToFill;

	[FieldDescription]
	private decimal unfilled;

	[FieldDescription]
	private OrderStates state;

	[FieldDescription]
	private DateTime? time;

	[FieldDescription]
	private string? ocoGroup;

	[FieldDescription]
	private string? comment;

	[FieldDescription]
	private string? id;

	[FieldDescription]
	private long extId;

	/// <summary>
	/// A null order resets every property: null for strings and Time, zero for numbers and ExtId,
	/// and Buy, Unknown and Pending for the enums. Since setters compare first, applying the same
	/// order twice raises no notifications the second time.
	/// </summary>
	protected override void ApplyModel(Order? order)
	{
		AccountID = order?.AccountID;
		SecurityId = order?.SecurityId;
		// Direction has no null state, so a missing order shows as Buy.
		Direction = order?.Direction ?? OrderDirections.Buy;
		Type = order?.Type ?? OrderTypes.Unknown;
		// TriggerPrice is assigned like the other prices, so it never keeps a previous order's value.
		Price = order?.Price ?? decimal.Zero;
		TriggerPrice = order?.TriggerPrice ?? decimal.Zero;
		QuantityToFill = order?.QuantityToFill ?? decimal.Zero;
		Unfilled = order?.Unfilled ?? decimal.Zero;
		State = order?.State ?? OrderStates.Pending;
		Time = order?.Time;
		OCOGroup = order?.OCOGroup;
		Comment = order?.Comment;
		Id = order?.Id;
		ExtId = order?.ExtId ?? 0L;
	}

	public string? AccountID
	{
		get
		{
			return accountId;
		}
		set
		{
			// The default string comparer is ordinal and case-sensitive, so a change of letter
			// case alone still notifies; null equals null.
			if (EqualityComparer<string?>.Default.Equals(accountId, value))
			{
				return;
			}
			accountId = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805263015));
		}
	}

	public string? SecurityId
	{
		get
		{
			return securityId;
		}
		set
		{
			if (EqualityComparer<string?>.Default.Equals(securityId, value))
			{
				return;
			}
			securityId = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805257429));
		}
	}

	public OrderDirections Direction
	{
		get
		{
			return direction;
		}
		set
		{
			if (EqualityComparer<OrderDirections>.Default.Equals(direction, value))
			{
				return;
			}
			direction = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805324434));
		}
	}

	public OrderTypes Type
	{
		get
		{
			return type;
		}
		set
		{
			if (EqualityComparer<OrderTypes>.Default.Equals(type, value))
			{
				return;
			}
			type = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805321271));
		}
	}

	public decimal Price
	{
		get
		{
			return price;
		}
		set
		{
			// Decimal equality ignores scale, so replacing 1.0 with 1.00 counts as no change: the
			// stored scale and the notification both stay as they were.
			if (EqualityComparer<decimal>.Default.Equals(price, value))
			{
				return;
			}
			price = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805262984));
		}
	}

	public decimal TriggerPrice
	{
		get
		{
			return triggerPrice;
		}
		set
		{
			if (EqualityComparer<decimal>.Default.Equals(triggerPrice, value))
			{
				return;
			}
			triggerPrice = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805262996));
		}
	}

	public decimal QuantityToFill
	{
		get
		{
			return quantityToFill;
		}
		set
		{
			if (EqualityComparer<decimal>.Default.Equals(quantityToFill, value))
			{
				return;
			}
			quantityToFill = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805263031));
		}
	}

	public decimal Unfilled
	{
		get
		{
			return unfilled;
		}
		set
		{
			if (EqualityComparer<decimal>.Default.Equals(unfilled, value))
			{
				return;
			}
			unfilled = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805263211));
		}
	}

	public OrderStates State
	{
		get
		{
			return state;
		}
		set
		{
			if (EqualityComparer<OrderStates>.Default.Equals(state, value))
			{
				return;
			}
			state = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805379678));
		}
	}

	public DateTime? Time
	{
		get
		{
			return time;
		}
		set
		{
			// Two nullable values are equal when both are null or their ticks match. DateTime
			// equality ignores Kind, so a change of Kind alone is skipped.
			if (EqualityComparer<DateTime?>.Default.Equals(time, value))
			{
				return;
			}
			time = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805382146));
		}
	}

	public string? OCOGroup
	{
		get
		{
			return ocoGroup;
		}
		set
		{
			if (EqualityComparer<string?>.Default.Equals(ocoGroup, value))
			{
				return;
			}
			ocoGroup = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805263226));
		}
	}

	public string? Comment
	{
		get
		{
			return comment;
		}
		set
		{
			if (EqualityComparer<string?>.Default.Equals(comment, value))
			{
				return;
			}
			comment = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805263173));
		}
	}

	public string? Id
	{
		get
		{
			return id;
		}
		set
		{
			if (EqualityComparer<string?>.Default.Equals(id, value))
			{
				return;
			}
			id = value;
			// Id follows the same compare-then-notify rule; an order without an Id leaves it null.
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805331737));
		}
	}

	public long ExtId
	{
		get
		{
			return extId;
		}
		set
		{
			// ExtId defaults to 0 in ApplyModel, so a null order and an order whose ExtId is 0
			// look the same here.
			if (EqualityComparer<long>.Default.Equals(extId, value))
			{
				return;
			}
			extId = value;
			RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805263067));
		}
	}
}
