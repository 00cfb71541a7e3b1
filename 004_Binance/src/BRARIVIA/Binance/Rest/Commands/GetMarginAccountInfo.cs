using System;
using BRARIVIA.Binance.Rest.Common;
// using of BRARIVIA.Binance.Rest.Model.Account dropped: the answer it names is read by the connector, which does not import it.

namespace BRARIVIA.Binance.Rest.Commands
{
    /// <summary>
    /// Margin account data; every other API type throws.
    /// </summary>
    internal class GetMarginAccountInfo : BaseCommand<GetMarginAccountInfoResponse>
    {
        public override string GetCommand(ApiTypes apiType)
        {
            if (apiType == ApiTypes.Margin)
                return "/sapi/v1/margin/account";

            throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
        }
    }
}
