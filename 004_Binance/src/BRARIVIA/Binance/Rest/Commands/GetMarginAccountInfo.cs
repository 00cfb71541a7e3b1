/*
 * Margin account information request. Only the margin API type has a path, and any other type
 * throws ArgumentOutOfRangeException.
 */
using System;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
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
