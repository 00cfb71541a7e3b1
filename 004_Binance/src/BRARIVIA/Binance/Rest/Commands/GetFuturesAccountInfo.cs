using System;
using BRARIVIA.Binance.Rest.Common;
// using of BRARIVIA.Binance.Rest.Model.Account dropped: the answer it names is read by the connector, which does not import it.

namespace BRARIVIA.Binance.Rest.Commands
{
    /// <summary>
    /// Futures only; the v2 account path is used, and spot or margin throws.
    /// </summary>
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
