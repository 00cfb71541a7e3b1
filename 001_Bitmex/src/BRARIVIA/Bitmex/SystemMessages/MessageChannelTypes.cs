/*
 * Categories for messages passed on from the exchange connection, from log levels to market,
 * account and order events.
 */
namespace BRARIVIA.Bitmex.SystemMessages
{
	public enum MessageChannelTypes
	{
		/// <summary>
		/// Only Info is numbered explicitly and the rest count up from it, so MyTrade is 19;
		/// inserting a member shifts every value after it.
		/// </summary>
		Info = 0,

		Warning,

		Error,

		Status,

		SubscriptionResult,

		Auth,

		SecurityFilter,

		Instrument,

		BookUpdate,

		TradeUpdate,

		QuotesUpdate,

		InstrumentUpdate,
		
		Wallet,

		Position,

		PositionUpdate,

		OrderUpdate,
		
		PostOrderResult,

		PutOrderResult,

		DeleteOrderResult,

		MyTrade
	}
}
