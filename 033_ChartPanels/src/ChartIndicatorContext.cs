/*
 * Wraps one instrument feed as an indicator data source. The constructor builds a single
 * CandleCreator over the feed, takes the context's name from it, and derives every per-part series
 * from that same creator. Candle count and candle access read the creator's live collection on
 * each call. The other services are exposed as read-only properties, and only the instrument info
 * can be changed after construction.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using OBVENO.DataFeedsCore.Statistics;
using OBVENO.Indicators;
using MarketDepthInfoProvider = OBVENO.Indicators.IOnlineDataProvider;

internal sealed class ChartIndicatorContext : IIndicatorDataProvider
{
    private readonly string name;
    private readonly CandleCreator candles;
    private readonly IChart chartInfo;
    private readonly IPlatformSettings globalPlatformSettings;
    private readonly IOnlineDataProvider onlineDataProvider;
    private readonly ObservableCollection<CandlePartSeries> candlesDataSeries;
    private readonly ObservableCollection<IndicatorDescriptor> indicators;
    private readonly ObservableCollection<string> panels;
    private readonly MarketDepthInfoProvider marketDepthInfoProvider;
    private IInstrumentInfo? instrumentInfo;
    private readonly ITradingManager tradingManager;
    private readonly ITradingStatisticsProvider tradingStatisticsProvider;

    public ChartIndicatorContext(InstrumentFeed chart)
    {
        // The feed is checked before the CandleCreator is built, so a null feed fails here with
        // the parameter name rather than inside the creator.
        if (chart is null)
        {
            throw new ArgumentNullException(nameof(chart));
        }

        // The decimal 1m argument is passed through as given. Name is copied once here, so it does
        // not follow later changes on the creator.
        var candle = new CandleCreator(1m, chart);
        name = candle.Name;
        candles = candle;
        // All ten series wrap the same creator, so each one views the same candles through a
        // different DataSeriesType. Their order in the collection is Open, High, Low, Close,
        // Volume, Cvd, the three TicksDelta kinds, then VolumeDelta.
        candlesDataSeries = new ObservableCollection<CandlePartSeries>
        {
            new CandlePartSeries(candle, DataSeriesType.Open), new CandlePartSeries(candle, DataSeriesType.High), new CandlePartSeries(candle, DataSeriesType.Low), new CandlePartSeries(candle, DataSeriesType.Close), new CandlePartSeries(candle, DataSeriesType.Volume), new CandlePartSeries(candle, DataSeriesType.Cvd), new CandlePartSeries(candle, DataSeriesType.TicksDelta), new CandlePartSeries(candle, DataSeriesType.TicksDeltaMax), new CandlePartSeries(candle, DataSeriesType.TicksDeltaMin), new CandlePartSeries(candle, DataSeriesType.VolumeDelta)
        };
    }

    public string Name
    {
        get
        {
            return name;
        }
    }

    public IChart ChartInfo
    {
        get
        {
            return chartInfo;
        }
    }

    public IPlatformSettings GlobalPlatformSettings
    {
        get
        {
            return globalPlatformSettings;
        }
    }

    public IOnlineDataProvider OnlineDataProvider
    {
        get
        {
            return onlineDataProvider;
        }
    }

    public ObservableCollection<CandlePartSeries> CandlesDataSeries
    {
        get
        {
            return candlesDataSeries;
        }
    }

    public ObservableCollection<IndicatorDescriptor> Indicators
    {
        get
        {
            return indicators;
        }
    }

    public ObservableCollection<string> Panels
    {
        get
        {
            return panels;
        }
    }

    public MarketDepthInfoProvider MarketDepthInfoProvider
    {
        get
        {
            return marketDepthInfoProvider;
        }
    }

    /// <summary>
    /// The count is read from the creator on every access and is never cached.
    /// </summary>
    public int CandlesCount => candles.Candles.Count;

    /// <summary>
    /// The bar index goes straight to the creator's collection. Valid indexes run from 0 to
    /// CandlesCount - 1: with 5 candles, bar 4 is the newest one that can be read.
    /// </summary>
    public IndicatorCandle GetCandle(int bar) => candles.Candles[bar];

    public IInstrumentInfo? InstrumentInfo
    {
        get
        {
            return instrumentInfo;
        }
    }

    /// <summary>
    /// This is the only writer of instrumentInfo. Passing null clears the value that InstrumentInfo
    /// returns.
    /// </summary>
    public void SetInstrumentInfo(IInstrumentInfo? instrumentInfo)
    {
        this.instrumentInfo = instrumentInfo;
    }

    public ITradingManager TradingManager
    {
        get
        {
            return tradingManager;
        }
    }

    public ITradingStatisticsProvider TradingStatisticsProvider
    {
        get
        {
            return tradingStatisticsProvider;
        }
    }

    /// <summary>
    /// Throws NotSupportedException for every input, as do IsNewWeek, IsNewMonth, AddAlert and
    /// DoActionInGuiThread, so callers of this context cannot use them.
    /// </summary>
    public bool IsNewSession(DateTime dt1, DateTime dt2)
    {
        throw new NotSupportedException();
    }

    public bool IsNewWeek(DateTime dt1, DateTime dt2)
    {
        throw new NotSupportedException();
    }

    public bool IsNewMonth(DateTime dt1, DateTime dt2)
    {
        throw new NotSupportedException();
    }

    public void AddAlert(string name, string instrument, string text, Color borderColor, Color color)
    {
        throw new NotSupportedException();
    }

    public void DoActionInGuiThread(Action action)
    {
        throw new NotSupportedException();
    }
}
