using System;

namespace BRARIVIA.Binance
{
    /// <summary>
    /// The exchange's error answer to a command that a caller awaits.
    /// </summary>
    internal sealed class BinanceApiException : Exception
    {
        public BinanceApiException(ErrorResponse response)
            : base($"{response.Message} ({response.Code})", response.Error)
        {
        }
    }
}
