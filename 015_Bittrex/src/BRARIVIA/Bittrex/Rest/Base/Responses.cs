/*
 * Defines one typed reply for each REST command result the connector handles. Each class only
 * fixes the JSON shape of its result and passes the base the message channel type that marks which
 * kind of reply it is.
 */
using BRARIVIA.Bittrex.Rest.V1_1.Model;
using BRARIVIA.Bittrex.SystemMessages;

namespace BRARIVIA.Bittrex.Rest.Base;

/// <summary>
/// The REST replies the connector handles, each under its channel type.
/// </summary>
internal class Market : BaseRestResponse<MarketResult[]>
{
    /// <summary>
    /// The channel comes from the class alone, so a body deserialized into the wrong class would
    /// carry the wrong channel even if its JSON matched.
    /// </summary>
    public Market() : base(MessageChanelTypes.MarketResult)
    {
    }
}

internal class MarketSummaries : BaseRestResponse<MarketSummaryResult[]>
{
    public MarketSummaries() : base(MessageChanelTypes.MarketSummaries)
    {
    }
}

internal class OrderBook : BaseRestResponse<OrderBookResult>
{
    public OrderBook() : base(MessageChanelTypes.OrderBookResult)
    {
    }
}

internal class Balances : BaseRestResponse<BalanceResult[]>
{
    public Balances() : base(MessageChanelTypes.Balances)
    {
    }
}

/// <summary>
/// This reply holds an array of orders. The next class holds a single order under a different
/// channel, so the two are not interchangeable.
/// </summary>
internal class OrderDataResponse : BaseRestResponse<OrderDataResult[]>
{
    public OrderDataResponse() : base(MessageChanelTypes.OrderDataResult)
    {
    }
}

internal class OrderDataForGetOrderResponse : BaseRestResponse<OrderDataForGetOrderResult>
{
    public OrderDataForGetOrderResponse() : base(MessageChanelTypes.GetOrderResult)
    {
    }
}

internal class RegisterOrderResponse : BaseRestResponse<OrderUuidResult>
{
    public RegisterOrderResponse() : base(MessageChanelTypes.RegisterOrderResult)
    {
    }
}

/// <summary>
/// The cancel reply's result is typed as object, so its content is not read into any model.
/// </summary>
internal class CancelOrderResponse : BaseRestResponse<object>
{
    public CancelOrderResponse() : base(MessageChanelTypes.CancelOrderResult)
    {
    }
}
