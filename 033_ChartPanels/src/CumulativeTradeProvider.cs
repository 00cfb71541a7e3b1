using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.Indicators;
using OBVENO.Types;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using MarketDataType = OBVENO.DataFeedsCore.MarketDataType;
using TradeDirection = OBVENO.DataFeedsCore.TradeDirection;

internal sealed class CumulativeTradeProvider
{
    #region Instance fields

    private readonly InstrumentFeed _area;
    private readonly IPriceScaler _priceScaler;
    private readonly IDomManager _domManager;

    private CumulativeTrade _lastCumulativeTrade;

    // ReSharper disable InconsistentNaming
#if TESTS
    public
#endif
        readonly SyncDictionary<Int32, CumulativeTradesRequest> _tradesRequests = new SyncDictionary<Int32, CumulativeTradesRequest>();

    #endregion

    #region Handler fields

    private Action<IEnumerable<MarketDataArg>> _newQuotesInternal;

    private Action<MarketDataArg> _newTradeInternal;

    private Action<IEnumerable<MarketDataArg>> _newStackedTradesInternal;

    private Action<CumulativeTrade> _cumulativeTradeInternal;

    private Action<CumulativeTrade> _cumulativeTradeUpdatedInternal;

    private Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>> _cumulativeTradesResult;

    #endregion

    #region ctor

    public CumulativeTradeProvider(InstrumentFeed area, IPriceScaler scaler)
    {
        if (area == null)
        {
            throw new ArgumentNullException("area");
        }

        if (scaler == null)
        {
            throw new ArgumentNullException("scaler");
        }

        _area = area;
        _priceScaler = scaler;
        _domManager = new ScaleDomManager(area.Dom, scaler);
    }

    #endregion

    #region Volumes

    public Decimal GetCumulativeAsksVolume()
    {
        return _domManager.CumAsksVolume;
    }

    public Decimal GetCumulativeBidsVolume()
    {
        return _domManager.CumBidsVolume;
    }

    #endregion

    #region Handlers registration

    public void AddBatchDataHandler(Action<IEnumerable<MarketDataArg>> value)
    {
        Action<IEnumerable<MarketDataArg>> originalValue;
        Action<IEnumerable<MarketDataArg>> assumedValue = _newQuotesInternal;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<IEnumerable<MarketDataArg>>) Delegate.Combine(originalValue, value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _newQuotesInternal, desiredValue, originalValue);
        } while (assumedValue != originalValue);
    }

    public void RemoveBatchDataHandler(Action<IEnumerable<MarketDataArg>> value)
    {
        Action<IEnumerable<MarketDataArg>> originalValue;
        Action<IEnumerable<MarketDataArg>> assumedValue = _newQuotesInternal;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<IEnumerable<MarketDataArg>>) Delegate.Remove(originalValue, value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _newQuotesInternal, desiredValue, originalValue);
        } while (assumedValue != originalValue);
    }

    public void AddDataHandler(Action<MarketDataArg> value)
    {
        Action<MarketDataArg> originalValue;
        Action<MarketDataArg> assumedValue = _newTradeInternal;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<MarketDataArg>) Delegate.Combine(originalValue, value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _newTradeInternal, desiredValue, originalValue);
        } while (assumedValue != originalValue);
    }

    public void RemoveDataHandler(Action<MarketDataArg> value)
    {
        Action<MarketDataArg> originalValue;
        Action<MarketDataArg> assumedValue = _newTradeInternal;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<MarketDataArg>) Delegate.Remove(originalValue, value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _newTradeInternal, desiredValue, originalValue);
        } while (assumedValue != originalValue);
    }

    public void AddDepthBatchHandler(Action<IEnumerable<MarketDataArg>> value)
    {
        Action<IEnumerable<MarketDataArg>> originalValue;
        Action<IEnumerable<MarketDataArg>> assumedValue = _newStackedTradesInternal;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<IEnumerable<MarketDataArg>>) Delegate.Combine(originalValue, value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _newStackedTradesInternal, desiredValue, originalValue);
        } while (assumedValue != originalValue);
    }

    public void RemoveDepthBatchHandler(Action<IEnumerable<MarketDataArg>> value)
    {
        Action<IEnumerable<MarketDataArg>> originalValue;
        Action<IEnumerable<MarketDataArg>> assumedValue = _newStackedTradesInternal;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<IEnumerable<MarketDataArg>>) Delegate.Remove(originalValue, value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _newStackedTradesInternal, desiredValue,
                originalValue);
        } while (assumedValue != originalValue);
    }

    public void AddTradeHandler(Action<CumulativeTrade> value)
    {
        Action<CumulativeTrade> originalValue;
        Action<CumulativeTrade> assumedValue = _cumulativeTradeInternal;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<CumulativeTrade>) Delegate.Combine(originalValue, value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _cumulativeTradeInternal, desiredValue, originalValue);
        } while (assumedValue != originalValue);
    }

    public void RemoveTradeHandler(Action<CumulativeTrade> value)
    {
        Action<CumulativeTrade> originalValue;
        Action<CumulativeTrade> assumedValue = _cumulativeTradeInternal;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<CumulativeTrade>) Delegate.Remove(originalValue, value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _cumulativeTradeInternal, desiredValue, originalValue);
        } while (assumedValue != originalValue);
    }

    public void AddTradeChangedHandler(Action<CumulativeTrade> value)
    {
        Action<CumulativeTrade> originalValue;
        Action<CumulativeTrade> assumedValue = _cumulativeTradeUpdatedInternal;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<CumulativeTrade>) Delegate.Combine(originalValue, value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _cumulativeTradeUpdatedInternal, desiredValue,
                originalValue);
        } while (assumedValue != originalValue);
    }

    public void RemoveTradeChangedHandler(Action<CumulativeTrade> value)
    {
        Action<CumulativeTrade> originalValue;
        Action<CumulativeTrade> assumedValue = _cumulativeTradeUpdatedInternal;
        do
        {
            originalValue = assumedValue;

            var desiredValue = (Action<CumulativeTrade>) Delegate.Remove(originalValue, value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _cumulativeTradeUpdatedInternal, desiredValue,
                originalValue);
        } while (assumedValue != originalValue);
    }

    public void AddRequestHandler(Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>> value)
    {
        Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>> originalValue;
        Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>> assumedValue = _cumulativeTradesResult;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>>) Delegate.Combine(originalValue,
                value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _cumulativeTradesResult, desiredValue,
                originalValue);
        } while (assumedValue != originalValue);
    }

    public void RemoveRequestHandler(Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>> value)
    {
        Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>> originalValue;
        Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>> assumedValue = _cumulativeTradesResult;
        do
        {
            originalValue = assumedValue;
            var desiredValue = (Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>>) Delegate.Remove(originalValue,
                value);
            assumedValue = System.Threading.Interlocked.CompareExchange(ref _cumulativeTradesResult, desiredValue,
                originalValue);
        } while (assumedValue != originalValue);
    }

    #endregion

    #region Public methods

    public void Subscribe()
    {
        _area.OnHistoryBigTrades += OnHistoryBigTrades;
        _domManager.OnNewDepthData += OnNewDepthData;
        _domManager.BestBidAskUpdate += OnBestBidAskUpdate;
    }

    public void Unsubscribe()
    {
        _area.OnHistoryBigTrades -= OnHistoryBigTrades;
        _domManager.OnNewDepthData -= OnNewDepthData;
        _domManager.BestBidAskUpdate -= OnBestBidAskUpdate;
    }

    public void RequestBigTrades(CumulativeTradesRequest requestData)
    {
        if (_area == null)
        {
            LoggerHelper.LogWarn(this, "RequestCumulativeTrades failed! Cb area is null!");
            return;
        }

        _tradesRequests.Add(requestData.RequestId, requestData);

        if (requestData.GetDataForParticularDate)
        {
            // Deprecated
#pragma warning disable 618
            _area.GetTodayBigTrades(requestData.BeginTime, requestData.RequestId);
#pragma warning restore 618
        }
        else
        {
            _area.GetBigTrades(requestData.BeginTime, requestData.EndTime, requestData.RequestId, requestData.MinVolume,
                requestData.MaxVolume);
        }
    }

    public IEnumerable<MarketDataArg> GetDepthSnapshot()
    {
        var list = new List<OBVENOMarketDepthEventArgs>();
        list.AddRange(_domManager.GetBidRow);
        list.AddRange(_domManager.GetAskRow);

        return list.Select(ConvertDomDataToMarketData);
    }

    public void OnTicks(List<Tick> quotes)
    {
        if (quotes == null)
        {
            throw new ArgumentNullException("quotes");
        }

        ProcessNewQuotesInternal(quotes);
    }

    public void OnBigTrades(List<OBVENO.Types.BigTrade> bigtrades)
    {
        if (bigtrades == null)
        {
            throw new ArgumentNullException("bigtrades");
        }

        ProcessHistoryBigTradesInternal(bigtrades);
    }

    public void OnBigTrade(OBVENO.Types.BigTrade bigTrade)
    {
        if (bigTrade == null)
        {
            throw new ArgumentNullException("bigTrade");
        }

        ProcessNewBigTradeInternal(bigTrade);
    }

    #endregion

    #region Private methods

    private void ProcessNewQuotesInternal(List<Tick> quotes)
    {
        var handler = _newQuotesInternal;
        if (handler == null)
        {
            return;
        }

        var data = quotes.Select(ConvertQuotesDataToMarketData).ToArray();
        handler(data);
    }

    private void OnBestBidAskUpdate(OBVENOMarketDepthEventArgs update)
    {
        var handler = _newTradeInternal;
        if (handler == null)
        {
            return;
        }

        var marketDataArg = new MarketDataArg
        {
            DataType = (MarketDataType)update.type,
            Time = update.time,
            Price = update.price * (Decimal) _area.TickSize,
            Volume = update.Volume
        };
        handler(marketDataArg);
    }

    private void OnNewDepthData(List<OBVENOMarketDepthEventArgs> data)
    {
        var handler = _newStackedTradesInternal;
        if (handler == null)
        {
            return;
        }

        var marketData = data.Select(ConvertDomDataToMarketData).ToArray();
        handler(marketData);
    }

    private void ProcessNewBigTradeInternal(OBVENO.Types.BigTrade bigTrade)
    {
        var handler = _cumulativeTradeUpdatedInternal;
        if (handler == null)
        {
            return;
        }

        if (_lastCumulativeTrade == null)
        {
            _lastCumulativeTrade = ConvertBigTradeToCumulativeTrade(bigTrade);
        }
        else
        {
            UpdateCumulativeTrade(_lastCumulativeTrade, bigTrade);
        }

        handler(_lastCumulativeTrade);
    }

    private void ProcessHistoryBigTradesInternal(List<OBVENO.Types.BigTrade> bigtrades)
    {
        try
        {
            var handler = _cumulativeTradeInternal;
            if (handler == null)
            {
                return;
            }

            foreach (var bigTrade in bigtrades)
            {
                _lastCumulativeTrade = ConvertBigTradeToCumulativeTrade(bigTrade);
                handler(_lastCumulativeTrade);
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "ProcessHistoryBigTradesInternal Error!", ex, true);
        }
    }

    private void OnHistoryBigTrades(List<OBVENO.Types.BigTrade> bigtrades, Int32 requestId)
    {
        CumulativeTradesRequest request;
        if (!_tradesRequests.TryGetValue(requestId, out request))
        {
            return;
        }

        var converted = bigtrades.Select(ConvertBigTradeToCumulativeTrade).ToList();
        _tradesRequests.Remove(requestId);

        _cumulativeTradesResult?.Invoke(request, converted);
    }

    private MarketDataArg ConvertDomDataToMarketData(OBVENOMarketDepthEventArgs value)
    {
        var requestData = new MarketDataArg
        {
            DataType = value.type == OBVENO.Types.MarketDataType.Bid ? MarketDataType.Bid : MarketDataType.Ask,
            Direction = value.type == OBVENO.Types.MarketDataType.Bid ? TradeDirection.Sell : TradeDirection.Buy,
            Price = value.price * (Decimal) _area.TickSize,
            Time = value.time,
            Volume = value.Volume
        };

        return requestData;
    }

    private CumulativeTrade ConvertBigTradeToCumulativeTrade(OBVENO.Types.BigTrade bigtrade)
    {
        var cumulativeTrade = new CumulativeTrade
        {
            Direction = bigtrade.Direction,
            FirstPrice = _priceScaler.Scale(bigtrade.FirstPrice),
            Time = bigtrade.Time,
            PreviousAsk = new MarketDataArg
            {
                DataType = MarketDataType.Ask,
                Price = _priceScaler.Scale(bigtrade.PrevAsk.Price),
                Volume = bigtrade.PrevAsk.Volume
            },
            PreviousBid = new MarketDataArg
            {
                DataType = MarketDataType.Bid,
                Price = _priceScaler.Scale(bigtrade.PrevBid.Price),
                Volume = bigtrade.PrevBid.Volume
            },
            Ticks = new List<MarketDataArg>()
        };

        UpdateCumulativeTrade(cumulativeTrade, bigtrade);
        return cumulativeTrade;
    }

    private void UpdateCumulativeTrade(CumulativeTrade cumulativeTrade, OBVENO.Types.BigTrade bigtrade)
    {
        cumulativeTrade.Lastprice = _priceScaler.Scale(bigtrade.LastPrice);
        cumulativeTrade.Volume = bigtrade.CumulativeVol;
        cumulativeTrade.NewAsk = new MarketDataArg
        {
            DataType = MarketDataType.Ask,
            Price = _priceScaler.Scale(bigtrade.NewAsk.Price),
            Volume = bigtrade.NewAsk.Volume
        };
        cumulativeTrade.NewBid = new MarketDataArg
        {
            DataType = MarketDataType.Bid,
            Price = _priceScaler.Scale(bigtrade.NewBid.Price),
            Volume = bigtrade.NewBid.Volume
        };

        if (bigtrade.Prints.Count < cumulativeTrade.Ticks.Count)
        {
            cumulativeTrade.Ticks.Clear();
        }

        for (var i = cumulativeTrade.Ticks.Count; i < bigtrade.Prints.Count; i++)
        {
            var tick = bigtrade.Prints[i];
            var item = new MarketDataArg
            {
                DataType = MarketDataType.Trade,
                Direction = tick.Direction,
                Price = _priceScaler.Scale(tick.Price),
                Time = tick.Time,
                Volume = tick.Volume,
                OpenInterest = tick.OI
            };

            cumulativeTrade.Ticks.Add(item);
        }
    }

    private MarketDataArg ConvertQuotesDataToMarketData(Tick update)
    {
        var requestData = new MarketDataArg
        {
            DataType = MarketDataType.Trade,
            Direction = update.Direction,
            Price = _priceScaler.Scale(update.Price),
            Time = update.Time,
            Volume = update.Volume,
            OpenInterest = update.OI
        };

        return requestData;
    }

    #endregion
}
