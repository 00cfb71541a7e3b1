using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using OBVENO.Indicators;

/// <summary>
/// What a chart's indicator reads: the chart's candles (or an offline copy), its live side, the
/// instrument and the chart's trading. Session checks and alerts go to the live side; GUI actions
/// are handed to whoever listens to <see cref="OnNewGuiActionRequested"/> (the chart model).
/// </summary>
public sealed class IndicatorDataProvider : IIndicatorDataProvider
{
    private readonly CandleCreator candles;
    private readonly IOnlineDataProvider onlineDataProvider;
    private readonly IPlatformSettings globalPlatformSettings;
    private readonly IInstrumentInfo instrumentInfo;
    private readonly ITradingManager tradingManager;
    private readonly IChart chartInfo;
    private readonly ITradingStatisticsProvider tradingStatisticsProvider;
    private readonly ObservableCollection<CandlePartSeries> candlesDataSeries;
    private readonly ObservableCollection<string> panels = new ObservableCollection<string>();

    internal IndicatorDataProvider(CandleCreator candles, IOnlineDataProvider onlineDataProvider, IPlatformSettings globalPlatformSettings,
        IInstrumentInfo instrumentInfo, ITradingManager tradingManager, IChart chartInfo, ITradingStatisticsProvider tradingStatisticsProvider)
    {
        this.candles = candles ?? throw new ArgumentNullException(nameof(candles));
        this.onlineDataProvider = onlineDataProvider;
        this.globalPlatformSettings = globalPlatformSettings;
        this.instrumentInfo = instrumentInfo;
        this.tradingManager = tradingManager;
        this.chartInfo = chartInfo;
        this.tradingStatisticsProvider = tradingStatisticsProvider;
        // Same order as the chart context's series: Open, High, Low, Close, Volume, then the deltas.
        candlesDataSeries = new ObservableCollection<CandlePartSeries>
        {
            new CandlePartSeries(candles, DataSeriesType.Open), new CandlePartSeries(candles, DataSeriesType.High), new CandlePartSeries(candles, DataSeriesType.Low), new CandlePartSeries(candles, DataSeriesType.Close), new CandlePartSeries(candles, DataSeriesType.Volume), new CandlePartSeries(candles, DataSeriesType.Cvd), new CandlePartSeries(candles, DataSeriesType.TicksDelta), new CandlePartSeries(candles, DataSeriesType.TicksDeltaMax), new CandlePartSeries(candles, DataSeriesType.TicksDeltaMin), new CandlePartSeries(candles, DataSeriesType.VolumeDelta)
        };
    }

    public event Action<Action> OnNewGuiActionRequested;

    public string Name => candles.Name;

    public IChart ChartInfo => chartInfo;

    public IPlatformSettings GlobalPlatformSettings => globalPlatformSettings;

    public IOnlineDataProvider OnlineDataProvider => onlineDataProvider;

    public ObservableCollection<CandlePartSeries> CandlesDataSeries => candlesDataSeries;

    /// <summary>
    /// The panels the chart's indicators draw on; callers add to it under its lock.
    /// </summary>
    public ObservableCollection<string> Panels => panels;

    public IInstrumentInfo InstrumentInfo => instrumentInfo;

    public ITradingManager TradingManager => tradingManager;

    internal ITradingStatisticsProvider TradingStatisticsProvider => tradingStatisticsProvider;

    public int CandlesCount => candles.Candles.Count;

    public IndicatorCandle GetCandle(int bar) => candles.Candles[bar];

    public bool IsNewSession(DateTime time, DateTime prevBarDate) => onlineDataProvider.IsNewSession(time, prevBarDate);

    public bool IsNewWeek(DateTime time, DateTime prevBarDate) => onlineDataProvider.IsNewWeek(time, prevBarDate);

    public bool IsNewMonth(DateTime time, DateTime prevBarDate) => onlineDataProvider.IsNewMonth(time, prevBarDate);

    public void AddAlert(string name, string instrument, string text, Color borderColor, Color color) =>
        onlineDataProvider.AddAlert(name, instrument, text, borderColor, color);

    public void DoActionInGuiThread(Action action) => OnNewGuiActionRequested?.Invoke(action);
}
