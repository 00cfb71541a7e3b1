/*
 * Futures leverage bracket request with a single v1 path. Every API type other than futures throws
 * ArgumentOutOfRangeException.
 */
using System;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
    internal class GetFuturesLeverageBrackets : BaseCommand<FuturesLeverageBracketsResponse>
    {
        public override string GetCommand(ApiTypes apiType)
        {
            if (apiType == ApiTypes.Futures)
                return "/fapi/v1/leverageBracket";

            throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
        }
    }
}
