/*
 * Requests the public order book for one market and adds the book type to the inherited market
 * parameters.
 */
using System.Collections.Generic;
using BRARIVIA.Bittrex.Rest.Base;
using BRARIVIA.Bittrex.Rest.V1_1.Model;

namespace BRARIVIA.Bittrex.Rest.V1_1.Commands.Public;

internal class GetOrderBookCommand : SectionPublicCommandMarketData<OrderBook>
{
    public GetOrderBookCommand() : base("getorderbook")
    {
    }

    public string Type { get; set; }

    protected internal override void AddAdditionalParameters(Dictionary<string, string> additionalParameters)
    {
        base.AddAdditionalParameters(additionalParameters);
        // Type has no blank check, so whatever it holds, null included, is added.
        additionalParameters.Add("type", Type);
    }
}
