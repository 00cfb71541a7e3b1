using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;
using System.Linq;
using Utils.Common;
using Utils.Common.Logging;

/// <summary>
/// Провайдер истории с поддержкой кэширования.
/// </summary>
public sealed class HistoryMarketDataSource : BaseLoggerSource
{
    private readonly ISecurityProvider _instrumentProvider;
    private readonly ICachedHistoryMarketDataProvider _provider;
    private readonly IIdGenerator _idGenerator;

    /// <summary>
    /// Контекст непрерывности графиков.
    /// </summary>
    private ContinuousProfileSources contdata;
    /// <summary>
    /// Создает экземпляр провайдера.
    /// </summary>
    /// <param name="instrumentProvider">Провайдер инструментов.</param>
    /// <param name="provider">Провайдер данных с поддержкой кэширования.</param>
    /// <param name="idGenerator">Генератор идентификаторов.</param>
    public HistoryMarketDataSource(ISecurityProvider instrumentProvider, ICachedHistoryMarketDataProvider provider, IIdGenerator idGenerator)
    {
        if (instrumentProvider == null)
        {
            throw new System.ArgumentNullException(nameof(instrumentProvider));
        }

        if (provider == null)
        {
            throw new System.ArgumentNullException(nameof(provider));
        }

        if (idGenerator == null)
        {
            throw new System.ArgumentNullException(nameof(idGenerator));
        }

        // LoggerId is a fixed GUID, so log output from this source keeps the same id across runs.
        LoggerName = "HistoryMarketDataProvider";
        LoggerId = new System.Guid("8ecfaf05-9cbf-46d6-be42-75ee5a77214f");
        _instrumentProvider = instrumentProvider;
        _idGenerator = idGenerator;
        _provider = provider;
        // The handlers are attached for the lifetime of this object. Every provider event after
        // construction reaches the instrument feeds through them.
        _provider.ProgressChanged += Provider_ProgressChanged;
        _provider.NewCandles += Provider_NewCandles;
        _provider.NewAllPrices += Provider_NewAllPrices;
        _provider.NewBigTrades += Provider_NewBigTrades;
        _provider.NewLastTrade += Provider_NewLastTrade;
    }

    /// <summary>
    /// Все инструменты находятся в данном провайдере.
    /// </summary>
    public InstrumentFeed[] Instruments
    {
        get
        {
            return _instrumentProvider.GetAllSecurities();
        }
    }

    /// <summary>
    /// Контекст непрерывности графиков.
    /// </summary>
    /// <returns></returns>
    public ContinuousProfileSources GetContinuousProfileSources()
    {
        return contdata;
    }

    /// <summary>
    /// Контекст непрерывности графиков.
    /// </summary>
    /// <param name="value"></param>
    public void SetContinuousProfileSources(ContinuousProfileSources value)
    {
        contdata = value;
    }

    /// <summary>
    /// Добавляет инструмент в провайдер.
    /// </summary>
    /// <param name="instrument">Инструмент.</param>
    /// <exception cref="ArgumentNullException">Когда <paramref name="instrument"/> == null.</exception>
    public void SubscribeInstrument(InstrumentFeed instrument)
    {
        if (instrument == null)
        {
            throw new System.ArgumentNullException(nameof(instrument));
        }

        // If StartFeed returns false, nothing is requested and the logger setup is skipped as
        // well.
        if (!instrument.StartFeed())
        {
            return;
        }

        var symbol = instrument.GetContract();
        // This Guid constructor needs exactly 8 bytes in its last argument, so symbol.Id must
        // convert to 8 bytes. Any other length throws ArgumentException. Two instruments with
        // equal Id values get the same LoggerId.
        instrument.LoggerId = new System.Guid(848015652, 2328, 20416, System.BitConverter.GetBytes(symbol.Id));
        LoggerHelper.SetParentLoggerSource(instrument, this);

        // Инициализируем рыночные данные, с последними значениями для быстрого добавления графиков.
        var lastTradeMarketDataRequest = new LastTradeMarketDataRequest();
        // Asks for the last trade right away so that charts added later can show a current price
        // without waiting.
        lastTradeMarketDataRequest.Contract = instrument.GetContract();
        RequestMarketData2(lastTradeMarketDataRequest);
    }

    /// <summary>
    /// Инициализировать данные для всех инструментов, с последними значениями для быстрого добавления графиков.
    /// </summary>
    public void SubscribeAllLastTrades()
    {
        foreach (InstrumentFeed instrument in _instrumentProvider.GetAllSecurities())
        {
            // Instruments that are not initialized are skipped. This method never starts a feed
            // itself.
            if (instrument.IsInitialized())
            {
                // Инициализируем рыночные данные, с последними значениями для быстрого добавления графиков.
                var lastTradeMarketDataRequest = new LastTradeMarketDataRequest();
                lastTradeMarketDataRequest.Contract = instrument.GetContract();
                RequestMarketData2(lastTradeMarketDataRequest);
            }
        }
    }

    /// <summary>
    /// Запрашивает рыночные данные для инструмента.
    /// </summary>
    /// <param name="marketDataRequest">Параметры запроса рыночных данных.</param>
    public void RequestMarketData2(MarketDataRequest marketDataRequest)
    {
        if (marketDataRequest == null)
        {
            throw new System.ArgumentNullException(nameof(marketDataRequest));
        }

        // Zero means not yet assigned. A non-zero id set by the caller is kept, which lets the
        // caller match the results.
        if (marketDataRequest.RequestId == 0)
        {
            // Marking every request with unique id
            marketDataRequest.RequestId = _idGenerator.GetLong();
        }
        // All-prices requests get the current continuous profile when they are sent, so a later
        // call to SetContinuousProfileSources does not change requests already sent.
        AllPricesMarketDataRequest allPricesMarketDataRequest = marketDataRequest as AllPricesMarketDataRequest;
        if (allPricesMarketDataRequest != null)
        {
            allPricesMarketDataRequest.ContinuousProfileSource = GetContinuousProfileSources();
        }
        _provider.RequestMarketData(marketDataRequest);
    }

    /// <summary>
    /// Очищает кэш рыночных данных для указанного запроса.
    /// </summary>
    /// <param name="marketDataRequest"></param>
    public void ClearRequestCache(MarketDataRequest marketDataRequest)
    {
        if (marketDataRequest == null)
        {
            throw new System.ArgumentNullException(nameof(marketDataRequest));
        }

        _provider.ClearCache(marketDataRequest);
    }

    /// <summary>
    /// Очищает кэш рыночных данных для всех запросов.
    /// </summary>
    public void ClearCache()
    {
        _provider.ClearCache();
    }

    /// <summary>
    /// Получает инструмент по его контракту.
    /// </summary>
    /// <param name="contract">Контракт.</param>
    /// <returns>Инструмент.</returns>
    public InstrumentFeed FindInstrument(Contract contract)
    {
        return _instrumentProvider.GetSecurity(contract);
    }

    /// <summary>
    /// Получает инструмент по его идентификатору.
    /// </summary>
    /// <param name="id">Идентификатор инструмента.</param>
    /// <returns>Инструмент.</returns>
    public InstrumentFeed FindInstrumentByIdentifier(ContractIdentifier id)
    {
        return _instrumentProvider.GetSecurityById(id);
    }

    private void Provider_NewCandles(MarketDataRequest request, System.Collections.Generic.IEnumerable<VolumeCandle> candles)
    {
        // This handler finds the instrument by contract, while the others use the contract
        // identifier. An unknown instrument throws, and no candles are delivered.
        var instrument = _instrumentProvider.GetSecurity(request.Contract);
        if (instrument == null)
            throw new System.InvalidOperationException();

        LoggerHelper.LogInfo(this, "New candle received. Request:{0}.", request);
        var results = new System.Collections.Generic.List<OBVENO.Types.Candle>();
        foreach (var candle in candles)
            results.Add(TradeDataConverters.ToCandle(candle, instrument, null));

        LoggerHelper.LogInfo(this, "New candle received end. Request:{0}.", request);
        // The request id is cast from long to int, as in every handler here, so ids larger than
        // int range wrap. Progress is reported with a default DateTime before the candles are
        // handed over.
        instrument.RaiseIntermediateResult(new System.DateTime(), (int)request.RequestId);
        instrument.RaiseHistoryCandles(results, (int)request.RequestId);
    }

    private void Provider_NewAllPrices(MarketDataRequest request, VolumeCandle candle)
    {
        var instrument = _instrumentProvider.GetSecurityById(request.Contract.Identifier);
        if (instrument == null)
            throw new System.InvalidOperationException();

        LoggerHelper.LogInfo(this, "ALL PRICES received. Request:{0} candle:{1}.", request, candle.Volume);

        var result = TradeDataConverters.ToCandle(candle, instrument, null);
        var apRequest = (AllPricesMarketDataRequest)request;

        // Only custom-range requests carry the request id. Every other interval is passed with id
        // 0.
        int id = apRequest.Interval == AllPriceIntervals.Custom ? (int)request.RequestId : 0;
        instrument.ProcessCandle(result, id, (byte)apRequest.Interval);
    }

    private void Provider_NewBigTrades(MarketDataRequest request, System.Collections.Generic.IEnumerable<BigTrade> trades)
    {
        var instrument = _instrumentProvider.GetSecurityById(request.Contract.Identifier);
        if (instrument == null)
            throw new System.InvalidOperationException();

        LoggerHelper.LogInfo(this, "New candle received. Request:{0}.", request);
        var results = new System.Collections.Generic.List<OBVENO.Types.BigTrade>(trades.Select(t => TradeDataConverters.ToBigTrade(t, instrument)));
        
        LoggerHelper.LogInfo(this, "New candle received end. Request:{0}.", request);
        // Big trades are forwarded only for BigTradesMarketDataRequest, but the progress call
        // after it runs for every request type.
        if (request is BigTradesMarketDataRequest)
            instrument.QueueBigTrades(results, (int)request.RequestId);
        instrument.RaiseIntermediateResult(new System.DateTime(), (int)request.RequestId);
        
    }

    private void Provider_NewLastTrade(MarketDataRequest request, Trade trade)
    {
        var instrument = _instrumentProvider.GetSecurityById(request.Contract.Identifier);
        if (instrument == null)
            throw new System.InvalidOperationException();
        LoggerHelper.LogInfo(this, "New Trade received. Request:{0} time:{1}.", request, trade?.Time);
        // The trade may be null, as the log call shows, and it is passed on as it is.
        instrument.OnTradeReceived(trade);
    }

    /// <summary>
    /// Вызывается когда провайдер обработал часть запроса.
    /// </summary>
    /// <param name="request">Запрос обработанный провайдером.</param>
    /// <param name="time">Дата и время до которых были загружены данные.</param>
    private void Provider_ProgressChanged(MarketDataRequest request, System.DateTime time)
    {
        var instrument = _instrumentProvider.GetSecurityById(request.Contract.Identifier);
        // Unlike the data handlers, progress for an unknown instrument is dropped silently instead
        // of throwing.
        instrument?.RaiseIntermediateResult(time, (int)request.RequestId);
    }
}
