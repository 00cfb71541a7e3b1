/*
 * A history provider that caches data; ClearCache drops one request's cache or all of it.
 */
namespace BRARIVIA.Core.DataProvider;

using System;
using Requests;
using Utils.Common.Logging;

public interface ICachedHistoryMarketDataProvider : IHistoryMarketDataProvider, ILoggerSource, IDisposable
{
    void ClearCache(MarketDataRequest request);

    void ClearCache();
}
