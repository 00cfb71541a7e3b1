using BRARIVIA.Bittrex.Rest.Base;

namespace BRARIVIA.Bittrex.Rest.V1_1.Commands.Market;

/// <summary>
/// The account's open orders in every market.
/// </summary>
internal class GetOpenedOrdersCommand : CommandBase<OrderDataResponse>
{
    public GetOpenedOrdersCommand() : base(true, "getopenorders", ApiVersionKind.Version1_1, ApiSection.Market)
    {
    }
}

/// <summary>
/// A limit order to buy.
/// </summary>
internal class BuyLimitCommand : LimitCommand
{
    public BuyLimitCommand() : base("buylimit")
    {
    }
}

/// <summary>
/// A limit order to sell.
/// </summary>
internal class SellLimitCommand : LimitCommand
{
    public SellLimitCommand() : base("selllimit")
    {
    }
}
