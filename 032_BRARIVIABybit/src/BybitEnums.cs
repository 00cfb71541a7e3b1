/*
 * Declares the enums for connection state, order-book depth, order and symbol status, and trade
 * side; order status and side read and write JSON as member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BRARIVIA.Bybit
{
	public enum BybitConnectionStatus
	{
		None,
		Offline,
		Connecting,
		Working,
		Disconnecting
	}

	public enum BybitDomLength
	{
		Dom25,
		Dom200
	}
}

namespace BRARIVIA.Bybit.Models
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum BybitOrderStatus
	{
		None,
		Created,
		Rejected,
		New,
		PartiallyFilled,
		Filled,
		Untriggered,
		Triggered,
		Cancelled,
		PendingCancel,
		Cancel
	}

	/// <summary>
	/// No converter here; SymbolInfo.Status adds StringEnumConverter on its property.
	/// </summary>
	public enum BybitSymbolStatus
	{
		Unknown,
		Trading,
		Settling,
		Closed
	}
}

namespace BRARIVIA.Bybit.Enums
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum BybitSide
	{
		None,
		Buy,
		Sell
	}
}
