/*
 * Abstract base for history market data providers. The public RequestMarketData rejects a null
 * request and passes the rest to the subclass's OnRequestMarketData. The subclass then reports
 * results through the protected Raise methods, and each one fires its matching event with the
 * originating request alongside the payload. Disposal follows the standard dispose pattern:
 * OnDisposeManaged runs at most once, and only through Dispose(true).
 */
using System;
using System.Collections.Generic;
using Utils.Common.Logging;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.DataProvider
{
    public abstract class BaseHistoryMarketDataProvider : BaseLoggerSource, IHistoryMarketDataProvider
    {
        /// <summary>
        /// Set when Dispose(bool) finishes, so later Dispose calls return early and
        /// OnDisposeManaged is not run again.
        /// </summary>
        private bool _disposed;

        protected BaseHistoryMarketDataProvider()
        {
            LoggerName = nameof(BaseHistoryMarketDataProvider);
        }

        public event Action<MarketDataRequest> BeginData;
        public event Action<MarketDataRequest> EndData;
        public event Action<MarketDataRequest, DateTime> ProgressChanged;
        public event Action<MarketDataRequest, IEnumerable<BigTrade>> NewBigTrades;
        public event Action<MarketDataRequest, VolumeCandle> NewAllPrices;
        public event Action<MarketDataRequest, IEnumerable<VolumeCandle>> NewCandles;
        public event Action<MarketDataRequest, Trade> NewLastTrade;
        public event Action<MarketDataRequest, IEnumerable<MarketDepth>> NewMarketDepths;
        public event Action<MarketDataRequest, IEnumerable<Trade>> NewTrades;

        public void RequestMarketData(MarketDataRequest request)
        {
            // Because null is rejected here, OnRequestMarketData implementations can assume they
            // receive a non-null request.
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            OnRequestMarketData(request);
        }

        protected abstract void OnRequestMarketData(MarketDataRequest request);

        protected void RaiseBeginData(MarketDataRequest request)
        {
            // With no subscribers the null-conditional invoke does nothing; otherwise handlers run
            // synchronously on the thread that raised the event.
            BeginData?.Invoke(request);
        }

        protected void RaiseEndData(MarketDataRequest request)
        {
            EndData?.Invoke(request);
        }

        protected void RaiseNewBigTrades(MarketDataRequest request, IEnumerable<BigTrade> trades)
        {
            NewBigTrades?.Invoke(request, trades);
        }

        protected void RaiseNewAllPrices(MarketDataRequest request, VolumeCandle candle)
        {
            NewAllPrices?.Invoke(request, candle);
        }

        protected void RaiseNewCandles(MarketDataRequest request, IEnumerable<VolumeCandle> candles)
        {
            NewCandles?.Invoke(request, candles);
        }

        protected void RaiseNewLastTrade(MarketDataRequest request, Trade trade)
        {
            NewLastTrade?.Invoke(request, trade);
        }

        protected void RaiseNewMarketDepths(MarketDataRequest request, IEnumerable<MarketDepth> depths)
        {
            NewMarketDepths?.Invoke(request, depths);
        }

        protected void RaiseNewTrades(MarketDataRequest request, IEnumerable<Trade> trades)
        {
            NewTrades?.Invoke(request, trades);
        }

        protected void RaiseProgressChanged(MarketDataRequest request, DateTime time)
        {
            ProgressChanged?.Invoke(request, time);
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime to skip finalization, since cleanup has already run through
            // Dispose(true).
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // When disposing is false, managed cleanup is skipped, but _disposed is still set
            // below.
            if (disposing)
                OnDisposeManaged();

            _disposed = true;
        }

        /// <summary>
        /// Subclasses release managed resources here; it is reached at most once, from
        /// Dispose(true).
        /// </summary>
        protected abstract void OnDisposeManaged();
    }
}
