/*
 * RequestCandles starts a request for outer candles. Its results come back through the
 * CandlesSnapshot and NewCandles events, ProgressChanged reports the time reached, and
 * CandlesError carries failures. UnsubscribeCandles ends a request.
 */
namespace BRARIVIA.Core.Candles;
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using DataProvider;
using DataProvider.Requests;
using Models;
using Utils.Common.Logging;

public interface ICandleProvider : IDataFeedConnector, ILoggerSource
{
    CandleTypes[] SupportedCandleTypes { get; }

    IReadOnlyList<Contract> Contracts { get; }

    /// <summary>
    /// Each event passes the provider itself, so one handler can serve several providers.
    /// </summary>
    event Action<ICandleProvider, OuterCandles> CandlesSnapshot;

    event Action<ICandleProvider, OuterCandles> NewCandles;

    event Action<ICandleProvider, OuterCandlesRequest, DateTime> ProgressChanged;

    event Action<ICandleProvider, OuterCandles, Exception> CandlesError;

    void RequestCandles(OuterCandlesRequest request);

    void UnsubscribeCandles(OuterCandlesRequest request);
}
