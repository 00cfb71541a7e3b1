/*
 * Wraps another history market data provider and relays everything through it. Requests given to
 * this provider go straight to the wrapped one, and each of the nine events the wrapped provider
 * raises is re-raised from this one through a virtual handler. Subclasses override those handlers
 * to change or drop data before it reaches subscribers. The wrapper owns the inner provider: it
 * sets itself as the inner provider's parent logger source and disposes it along with itself.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.DataProvider
{
    public class ProxyMarketDataProvider : BaseHistoryMarketDataProvider
    {
        #region Fields

        /// <summary>
        /// The inner provider that does the real work; this instance owns it and disposes it in
        /// OnDisposeManaged.
        /// </summary>
        private readonly IHistoryMarketDataProvider _provider;

        #endregion

        #region Constructor

        protected ProxyMarketDataProvider(IHistoryMarketDataProvider wrappedProvider)
        {
            // Null is rejected here, before any event is hooked, so construction fails instead of
            // producing a wrapper with nothing behind it.
            _provider = wrappedProvider ?? throw new ArgumentNullException(nameof(wrappedProvider));

            _provider.ParentLoggerSource = this;

            // Hooking every event in the constructor means data reaches this wrapper's subscribers
            // as soon as the wrapped provider starts raising it.
            _provider.ProgressChanged += OnDataProviderProgressChanged;
            _provider.BeginData += OnDataProviderBeginData;
            _provider.EndData += OnDataProviderEndData;
            _provider.NewBigTrades += OnDataProviderNewBigTrades;
            _provider.NewAllPrices += OnDataProviderNewAllPrices;
            _provider.NewCandles += OnDataProviderNewCandles;
            _provider.NewLastTrade += OnDataProviderNewLastTrade;
            _provider.NewMarketDepths += OnDataProviderNewMarketDepths;
            _provider.NewTrades += OnDataProviderNewTrades;
        }

        #endregion

        #region BaseMarketDataProvider

        /// <summary>
        /// No work is done here; the request goes unchanged to the wrapped provider, and its
        /// results come back through the handlers below.
        /// </summary>
        protected override void OnRequestMarketData(MarketDataRequest request)
        {
            _provider.RequestMarketData(request);
        }
        
        /// <summary>
        /// Each default handler forwards its event unchanged; override one to transform or filter
        /// that kind of data.
        /// </summary>
        protected virtual void OnDataProviderBeginData(MarketDataRequest request) => RaiseBeginData(request);

        protected virtual void OnDataProviderEndData(MarketDataRequest request) => RaiseEndData(request);

        protected virtual void OnDataProviderProgressChanged(MarketDataRequest request, DateTime time) => RaiseProgressChanged(request, time);

        protected virtual void OnDataProviderNewBigTrades(MarketDataRequest request, IEnumerable<BigTrade> bigTrades) => RaiseNewBigTrades(request, bigTrades);

        protected virtual void OnDataProviderNewAllPrices(MarketDataRequest request, VolumeCandle candle) => RaiseNewAllPrices(request, candle);

        protected virtual void OnDataProviderNewLastTrade(MarketDataRequest request, Trade trade) => RaiseNewLastTrade(request, trade);

        protected virtual void OnDataProviderNewCandles(MarketDataRequest request, IEnumerable<VolumeCandle> candles) => RaiseNewCandles(request, candles);

        protected virtual void OnDataProviderNewMarketDepths(MarketDataRequest request, IEnumerable<MarketDepth> depths) => RaiseNewMarketDepths(request, depths);

        protected virtual void OnDataProviderNewTrades(MarketDataRequest request, IEnumerable<Trade> trades) => RaiseNewTrades(request, trades);

        #endregion

        #region BaseHistoryMarketDataProvider

        /// <summary>
        /// Disposing the wrapper also disposes the wrapped provider, so that provider must not be
        /// shared with another owner.
        /// </summary>
        protected override void OnDisposeManaged()
        {
            _provider.Dispose();
        }

        #endregion
    }
}
