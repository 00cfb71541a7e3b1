/*
 * Channel kinds a response reports through ChanelType; the order model response passes OrderModel.
 */
namespace BRARIVIA.Bittrex.SystemMessages
{
    public enum MessageChanelTypes
    {
        /// <summary>
        /// This is the zero value, so default(MessageChanelTypes) yields None.
        /// </summary>
        None,
        MarketResult,
        MarketSummaries,
        OrderBookResult,
        SecurityFilter,
        ExchangeState,
        AllBittrexMarketsSummaries,
        Portfolio,
        Balances,
        Balance,
        RegisterOrderResult,
        CancelOrderResult,
        OrderDataResult,
        GetOrderResult,
        GetOrdersHistoryResult,
		OrderModel,
		BalanceModel
    }
}
