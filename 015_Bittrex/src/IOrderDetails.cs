using System;

// ReSharper disable once InconsistentNaming
internal interface IOrderDetails
{
	// Unique identifier of SELL order which order matched against.
	string OrderUuid { get; set; }

	// Name of the market of order.
	string Exchange { get; set; }

	// Type of order.
	string OrderType { get; set; }

	// Quantity of order.
	decimal Quantity { get; set; }

	// Quantity remained of order.
	decimal QuantityRemaining { get; set; }

	// Limit of order.
	decimal Limit { get; set; }

	// Commission paid.
	decimal CommissionPaid { get; set; }

	// Price of order.
	decimal Price { get; set; }

	// Price per unit of order.
	// Note: Same as Price if order is SELL.
	decimal PricePerUnit { get; set; }

	// The time the order was initialized.
	DateTime Opened { get; set; }

	// The time the order was closed.
	DateTime Closed { get; set; }

	// Status of order.
	bool? IsOpen { get; set; }

	// Indicates whether cancel was initiated on order.
	bool CancelInitiated { get; set; }

	// "immediate-or-cancel" option chosen by user uring placement of order.
	bool ImmediateOrCancel { get; set; }

	// Status of order.
	bool IsConditional { get; set; }

	// Type of condition chosen during placement of order.
	string Condition { get; set; }

	// Target of price.
	string ConditionTarget { get; set; }
}
