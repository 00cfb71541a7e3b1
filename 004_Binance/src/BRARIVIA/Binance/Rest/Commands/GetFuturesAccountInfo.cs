/*
 * Futures account information request, available only for the futures API type; any other type
 * throws ArgumentOutOfRangeException.
 */
using System;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
    internal class GetFuturesAccountInfo : BaseCommand<GetFuturesAccountInfoResponse>
    {
        public override string GetCommand(ApiTypes apiType)
        {
            if (apiType == ApiTypes.Futures)
                return "/fapi/v2/account";

            throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
        }
    }
}
