/*
 * Keeps each candle in two index-aligned forms: the raw candle in a CandlesStore and an
 * IndicatorCandle converted with the tick size in a list. The add, remove and clear methods change
 * both collections together so that a given index refers to the same bar in each. The replace,
 * update and remove-raise methods fire the raw-candle event first and then the indicator-candle
 * event, and silently swallow any exception. The market-data hooks are empty virtuals for
 * subclasses to fill. The session-boundary helpers defer to the instrument when one is set and
 * otherwise compare calendar values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BRARIVIA.Attributes;
using Candle = OBVENO.Types.Candle;
using OBVENO.Indicators;
using OBVENO.Types;
using System.Collections.Concurrent;
using SyveFen;

public class CandleCreator : ICandleCreator, IObvenoCandleCreator
{
    /// <summary>
    /// Holds the converted counterparts of the candles in obvenoCandles, at the same indices.
    /// </summary>
    private readonly List<IndicatorCandle> candles = new List<IndicatorCandle>();
    private readonly InstrumentFeed instrument;
    private string name = string.Empty;
    readonly CandlesStore obvenoCandles = new CandlesStore();

    /// <summary>
    /// Passed to every IndicatorCandle conversion; protected so subclasses can use the same tick
    /// size.
    /// </summary>
    protected decimal tickSize;

    public CandleCreator(decimal tickSize, InstrumentFeed instrument)
    {
        this.tickSize = tickSize;
        this.instrument = instrument;
    }

    public string Name
    {
        get => this.name;
        set => this.name = value;
    }

    public InstrumentFeed Instrument => this.instrument;

    public List<IndicatorCandle> Candles => this.candles;

    public virtual string TimeFrameName => this.ToString();

    public virtual int FixedPeriod
    {
        // Zero unless a subclass overrides it.
        get => 0;
    }

    public CandlesStore OBVENOCandles => obvenoCandles;

    #region Candle members

    public event Action<IndicatorCandle> OnNewCandle;
    public event Action<IndicatorCandle> OnRemoveCandle;
    public event Action<IndicatorCandle> OnCandleChanged;

    public event Action<Candle> OnNewOBVENOCandle;
    public event Action<Candle> OnRemoveOBVENOCandle;
    public event Action<Candle> OnOBVENOCandleChanged;

    public void AddCandle(Candle candle)
    {
        this.OBVENOCandles.Add(candle);
        // Appending to both collections keeps them aligned, so RemoveCandleAt(i) later removes the
        // matching pair.
        this.candles.Add(candle.IndicatorCandle(this.tickSize));
    }

    public void RemoveCandleAt(int index)
    {
        this.OBVENOCandles.RemoveAt(index);
        this.candles.RemoveAt(index);
    }

    public void RemoveLastCandle()
    {
        this.OBVENOCandles.RemoveLastCandle();
        // Only the indicator list is guarded against being empty; the store call is made
        // regardless.
        if (this.candles.Count > 0)
            this.candles.RemoveAt(this.candles.Count - 1);
    }

    /// <summary>
    /// The indicator candle is converted fresh here rather than taken from the list. If a raw-event
    /// handler throws, the indicator event is skipped and the exception is swallowed.
    /// </summary>
    public void RaiseRemoveCandle(Candle newCandle)
    {
        try
        {
            this.OnRemoveOBVENOCandle?.Invoke(newCandle);
            this.OnRemoveCandle?.Invoke(newCandle.IndicatorCandle(this.tickSize));
        }
        catch
        {
        }
    }

    /// <summary>
    /// Raises the new-candle events but overwrites only the last indicator entry and leaves the
    /// store untouched. If the list is empty, index -1 throws after the raw event has fired, and
    /// that exception is swallowed.
    /// </summary>
    public void ReplaceLastCandle(Candle newCandle)
    {
        try
        {
            this.OnNewOBVENOCandle?.Invoke(newCandle);
            IndicatorCandle indicatorCandle = newCandle.IndicatorCandle(this.tickSize);
            this.candles[this.candles.Count - 1] = indicatorCandle;
            var action = this.OnNewCandle;
            action?.Invoke(indicatorCandle);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Works like ReplaceLastCandle but raises the changed events instead of the new-candle events.
    /// </summary>
    public void UpdateLastCandle(Candle newCandle)
    {
        try
        {
            this.OnOBVENOCandleChanged?.Invoke(newCandle);
            IndicatorCandle indicatorCandle = newCandle.IndicatorCandle(this.tickSize);
            this.candles[this.candles.Count - 1] = indicatorCandle;
            var action = this.OnCandleChanged;
            action?.Invoke(indicatorCandle);
        }
        catch
        {
        }
    }

    #endregion

    #region Virtual Market data functions

    /// <summary>
    /// These hooks do nothing here; subclasses override them to build candles from trades and
    /// ticks.
    /// </summary>
    public virtual void AddNewTrade(BigTrade trade)
    {
    }

    public virtual void OnBigTradeUpdate(BigTrade trade)
    {
    }

    public virtual void OnTick(Tick trade)
    {
    }

    #endregion

    #region Manually Data

    /// <summary>
    /// Converts the candles in input order, so list positions match the positions added to the
    /// store.
    /// </summary>
    public void AddCandles(List<Candle> candles)
    {
        this.OBVENOCandles.AddRange(candles);
        foreach (var candle in candles)
            this.candles.Add(candle.IndicatorCandle(this.tickSize));
    }

    #endregion

    #region Functions

    /// <summary>
    /// The instrument's session rule takes priority. Without an instrument, 23:59 followed by 00:01
    /// on the next day returns true.
    /// </summary>
    public bool IsNewDay(DateTime prevTime, DateTime currentTime)
    {
        if (this.instrument != null)
            return this.instrument.IsNewSession(prevTime, currentTime);

        return prevTime.Date != currentTime.Date;
    }

    public bool IsNewWeek(DateTime prevTime, DateTime currentTime)
    {
        if (this.instrument != null)
            return this.instrument.IsNewWeek(prevTime, currentTime);

        return OBVENO.Types.TimeHelper.WeekNumber(prevTime) != OBVENO.Types.TimeHelper.WeekNumber(currentTime);
    }

    /// <summary>
    /// The fallback compares only the month number, so January of two different years returns
    /// false.
    /// </summary>
    public bool IsNewMonth(DateTime prevTime, DateTime currentTime)
    {
        if (this.instrument != null)
            return this.instrument.IsNewMonth(prevTime, currentTime);

        return prevTime.Month != currentTime.Month;
    }

    public void Clear()
    {
        this.candles.Clear();
        this.OBVENOCandles.Clear();
    }

    #endregion
}
