    /*
     * Builds market profiles over chart bars and keeps them live: each profile covers one period
     * (a day, week, month, minute span or a custom time-of-day session), is created through the
     * chart and kept in a list, and the newest one is held as the forming profile. The first
     * CalculateBar call rebuilds every profile from all candles; later calls extend from the
     * highest calculated bar, and live ticks go only to the forming profile. All shared state sits
     * behind one lock, profiles are drawn into a cached layer once after a rebuild, and any
     * settings change discards everything and rebuilds.
     */
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Input;

    using OBVENO.Indicators;
    using OBVENO.Types;
    using BRARIVIA.Attributes.Editors;
    using BRARIVIA.Controls.Chart;
    using BRARIVIA.Core.Candles;
    using BRARIVIA.Localization;
    using BRARIVIA.Rendering;
    using BRARIVIA.Rendering.Context;
    using BRARIVIA.Rendering.Control;

    using Utils.Common.Collections;
    using Utils.Common.Logging;

    using SyveFen.Chartingg;
    using SyveFen.Indicators.IndicatorsParameters;
    using SyveFen.Indicators.other;

    using Color = System.Drawing.Color;
    using Candle = OBVENO.Types.Candle;
    using Colors = System.Windows.Media.Colors;
    using Font = BRARIVIA.Rendering.Tools.RenderFont;
    using Math = System.Math;
    using Object = System.Object;
    using StringFormat = System.Drawing.StringFormat;

    #region Using Declarations

    using OBVENO.DataFeedsCore;

    #endregion

namespace SyveFen.Indicators.Clusters
{
    internal sealed class MarketProfile : Indicator
    {
        #region Fields

        /// <summary>
        /// End of the current custom session in chart time; the default value (year 1) means no
        /// session has started yet, which CalculateBarHistory checks before closing the forming
        /// profile.
        /// </summary>
        private DateTime _convertedSessionEndTime;

        /// <summary>
        /// Starts true so the first CalculateBar call runs a full rebuild instead of a single bar;
        /// cleared right after.
        /// </summary>
        private bool _disableIndicatorFlag = true;
        /// <summary>
        /// Set after a successful rebuild so the next Draw renders profiles into the cached layer
        /// once, then cleared.
        /// </summary>
        private bool _drawingLayout;

        /// <summary>
        /// The profile still forming; null between custom sessions, after a settings reset and
        /// before any profile exists, and tick handling stops when it is null.
        /// </summary>
        private IMarketProfilesElement _element;

        private readonly IInstrument _instrument;

        /// <summary>
        /// Ensures a custom-session bar that is calculated more than once starts at most one
        /// profile.
        /// </summary>
        private int _lastCalculatedBar = -1;

        private DrawingLayout _layout = new();

        /// <summary>
        /// Every profile in creation order, so the newest one is last.
        /// </summary>
        private readonly List<IMarketProfilesElement> _listOfProfiles = new();

        /// <summary>
        /// Profiles whose lines are still checked against live ticks; a profile leaves this list
        /// once CheckTouchOfLine reports a touch but stays in the main list.
        /// </summary>
        private readonly List<IMarketProfilesElement> _listOfProfilesWithExtendedLines = new();

        /// <summary>
        /// Guards the lists, the forming profile and the averages across calculation, tick, draw
        /// and key handling; Monitor locks are re-entrant, so CalculateBar calling into
        /// RecalculateProfilesList and CalculateBarHistory does not block itself.
        /// </summary>
        private readonly object _locker = new();
        /// <summary>
        /// CalculateBar skips bars below this index; the rebuild leaves it at the last candle
        /// index, so that bar is calculated again.
        /// </summary>
        private int _maxCalculatedBar;

        /// <summary>
        /// Set when a rebuild runs past 30 seconds; while set, Draw shows only the cancellation
        /// label.
        /// </summary>
        private bool _reloadingMessage;

        private string cancelledlabel = L("1444");

        /// <summary>
        /// Private clone of the settings passed in; its OnChange event drives the reset and
        /// rebuild.
        /// </summary>
        private MarketProfiliesSettings Params;

        /// <summary>
        /// Largest MaxVolume seen; it only grows until a settings reset and serves as the shared
        /// proportion when AutoProportion is on.
        /// </summary>
        private decimal profilesExpectedMaxVolume;
        /// <summary>
        /// Sum of the bar lengths of finalized profiles; divided by profilesLongCount it gives the
        /// average kept in profilesLongPositionSum.
        /// </summary>
        private int profilesFirstPosSum;
        private int profilesLongCount;

        //Учет только тех профилей, которые полностью сформированны, т.е. не включаем текущий формирующийся profile
        private decimal profilesLongPositionSum;

        /// <summary>
        /// Last mouse event seen, used by ProcessKeyDown as the point at which to split a profile.
        /// </summary>
        private RenderControlMouseEventArgs toshow;

        #endregion

        #region Constructors

        /// <summary>
        /// Works on a clone of the passed settings, exposed through Settings, so only changes to
        /// that clone raise the reset below.
        /// </summary>
        public MarketProfile(MarketProfiliesSettings parameters, IChartCore chart) : base(chart, parameters.ToString())
        {
            Params = (MarketProfiliesSettings)parameters.Clone();
            Settings = Params;

            OnTopOfPrice = parameters.OnTop;

            // Any settings change drops all profiles and averages and rebuilds from bar 0 under
            // the lock; each profile's Delete is called before the lists are cleared.
            Params.OnChange += delegate
            {
                OnTopOfPrice = Params.OnTop;
                lock (_locker)
                {
                    profilesFirstPosSum = 0;
                    profilesLongCount = 0;
                    profilesLongPositionSum = 0;
                    profilesExpectedMaxVolume = 0;
                    _maxCalculatedBar = 0;
                    _listOfProfiles.ForEach(x => x.Delete());
                    _listOfProfiles.Clear();
                    _listOfProfilesWithExtendedLines.Clear();
                    _element = null;
                    _convertedSessionEndTime = default;
                    RecalculateProfilesList();
                }
            };

            Params.SubscribeToChangeColors();

            // The instrument is stored so Delete unsubscribes from this same object.
            if (chart.Instrument != null)
            {
                chart.Instrument.OnNewTick += Instrument_OnNewTick;
                _instrument = chart.Instrument;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The first call rebuilds every bar and returns without handling the given bar separately;
        /// later calls calculate only bars at or beyond _maxCalculatedBar. Errors are logged at
        /// debug level and not rethrown.
        /// </summary>
        public override void CalculateBar(int bar)
        {
            try
            {
                lock (_locker)
                {
                    if (_disableIndicatorFlag)
                    {
                        _disableIndicatorFlag = false;
                        RecalculateProfilesList();
                        return;
                    }

                    if (bar >= _maxCalculatedBar)
                        CalculateBarHistory(bar, Params);
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogDebug(this, e.Message);
            }
        }

        /// <summary>
        /// While the timeout flag is set, only the label is drawn, in a black box at (10, 20) sized
        /// to the text. After a rebuild, profiles are first rendered once into the cached layer and
        /// each profile's layout is refreshed.
        /// </summary>
        public override void Draw(RenderContext renderContext, IPanel panel, ChartCoordinates chartCoordinates,
            ChartParameters chartParams, DrawingLayouts layout)
        {
            if (_reloadingMessage)
            {
                var m_font = new Font("Tahoma", 12);
                var size = renderContext.MeasureString(cancelledlabel, m_font);
                var rect = new Rectangle(10, 20, size.Width, size.Height + 2);

                renderContext.FillRectangle(Color.Black, rect);
                renderContext.DrawString(cancelledlabel, m_font, Color.AntiqueWhite, rect);
                return;
            }
            else if (_drawingLayout)
            {
                _layout.SetSizeAndCheckIsNeedToRedraw(renderContext, chartCoordinates.Width, chartCoordinates.Height);
                RenderContext layoutRC = null;

                // EndRender runs in finally so the layer is closed even if rendering throws; it
                // receives null when BeginRender returned nothing.
                try
                {
                    var rc = _layout.BeginRender(renderContext);
                    layoutRC = rc;

                    if (layoutRC != null)
                    {
                        RenderHistografRenderer(layoutRC);

                        _element?.Render(layoutRC);
                    }
                }
                finally
                {
                    _layout.EndRender(layoutRC);
                }

                foreach (var profile in _listOfProfiles)
                    profile.RedrawLayout();

                _drawingLayout = false;
            }

            // The LatestBar pass draws every finished profile, plus the forming one only when the
            // newest candle is not the last visible bar; the Final pass always draws the forming
            // profile.
            if (layout == DrawingLayouts.LatestBar)
            {
                RenderHistografRenderer(renderContext);

                if (Candles.Count - 1 != chartParams.LastVisibleBar)
                    _element?.Render(renderContext);
            }
            else if (layout == DrawingLayouts.Final)
                _element?.Render(renderContext);
        }

        /// <summary>
        /// Ignored while the chart is historical. Under the lock it first checks line touches of
        /// profiles other than the forming one, then feeds the ticks to the forming profile and
        /// updates the shared maximum.
        /// </summary>
        private void Instrument_OnNewTick(List<Tick> ticks)
        {
            if (Chart == null)
            {
                LoggerHelper.LogError(this, "Chart is null");
                return;
            }

            if (Chart.Instrument == null)
            {
                LoggerHelper.LogError(this, "Chart.Instrument is null");
                return;
            }

            LoggerHelper.LogDebug(Chart.Instrument, "OnNewTick");

            if (Chart.Historical)
                return;

            var itemToRemove = new List<IMarketProfilesElement>();
            lock (_locker)
            {
                // Touched profiles are collected and removed after the loop, because removing from
                // a List inside its own foreach throws.
                foreach (var el in _listOfProfilesWithExtendedLines)
                    if (el != _element)
                    {
                        if (el.CheckTouchOfLine())
                            itemToRemove.Add(el);
                        UpdateFinishBarProfiles(el);
                    }

                foreach (var el in itemToRemove) _listOfProfilesWithExtendedLines.Remove(el);

                if (_element == null)
                    return;

                // When ChartScale is above 1, each tick is scaled with that scale and
                // ScaleByLowerValue before reaching the profile; at 1 it passes unchanged.
                var newticks = new List<Tick>();
                foreach (var tick in ticks)
                {
                    var scale = Chart.Parameters.ChartScale;
                    var newTick = scale > 1 ? tick.ScaleIt(scale, Chart.Parameters.ScaleByLowerValue, false) : tick;
                    newticks.Add(newTick);
                }

                _element.AddTick(newticks);
                CalculateProfilesMaxVolume(_element);
            }
        }

        /// <summary>
        /// The shared maximum only grows: if it was 500 and this profile reaches 800, it becomes
        /// 800 and, with AutoProportion on, every profile gets 800 as its proportion so they all
        /// share one.
        /// </summary>
        private void CalculateProfilesMaxVolume(IMarketProfilesElement element)
        {
            var recalculate = false;

            if (element.MaxVolume > profilesExpectedMaxVolume)
            {
                profilesExpectedMaxVolume = element.MaxVolume;
                recalculate = true;
            }

            if (recalculate && Params.AutoProportion)
                foreach (var profile in _listOfProfiles)
                    SetProportion(profile);
        }

        private void SetProportion(IMarketProfilesElement profile)
        {
            profile.CustomProportion = profilesExpectedMaxVolume;
        }

        /// <summary>
        /// Runs CalculateBarHistory for each candle from bar 0, then updates each profile's candle
        /// data, the shared maximum and the extended line ends. If that second pass goes past 30
        /// seconds, it stops, sets the label flag and returns before proportions and the cached
        /// layer are set; errors are logged, not rethrown.
        /// </summary>
        private void RecalculateProfilesList()
        {
            lock (_locker)
            {
                try
                {
                    _reloadingMessage = false;

                    var sw = new Stopwatch();
                    sw.Start();

                    for (var bar = 0; bar < Candles.Count; bar++)
                    {
                        CalculateBarHistory(bar, Params);
                        _maxCalculatedBar = bar;
                    }

                    foreach (var profile in _listOfProfiles)
                    {
                        profile.UpdateCandle();

                        if (sw.Elapsed > TimeSpan.FromSeconds(30))
                        {
                            LoggerHelper.LogInfo(this, cancelledlabel);
                            _reloadingMessage = true;
                            break;
                        }

                        if (profile.MaxVolume > profilesExpectedMaxVolume)
                            profilesExpectedMaxVolume = profile.MaxVolume;

                        UpdateFinishBarProfiles(profile);
                    }

                    sw.Stop();

                    if (_reloadingMessage)
                        return;

                    if (Params.AutoProportion)
                        foreach (var profile in _listOfProfiles)
                            SetProportion(profile);

                    _drawingLayout = true;
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(this, "Profiles recalculation failed", e, true);
                }
            }
        }

        /// <summary>
        /// Only when lines extend to the next profile. The callback maps a bar index to the
        /// FirstPos of the first profile whose FirstPos..SecondPos range contains it, or -1 if none
        /// does; with profiles over bars 0–9 and 10–19, bar 12 maps to 10.
        /// </summary>
        private void UpdateFinishBarProfiles(IMarketProfilesElement profile)
        {
            if (!Params.ExtendLinesTillStartOfNextProfile)
                return;

            profile.UpdateFinishBars(profileBeginIndex =>
                                     {
                                         var profileEndProfile =
                                             _listOfProfiles.FirstOrDefault(x => x.FirstPos <= profileBeginIndex &&
                                                                                 x.SecondPos >= profileBeginIndex);
                                         if (profileEndProfile != null)
                                             return profileEndProfile.FirstPos;

                                         return -1;
                                     });
        }

        //Обработчик индикатора на закрытом баре
        private void CalculateBarHistory(int bar, MarketProfiliesSettings parameters)
        {
            // Places one bar into the profiles: opens a new profile when the bar starts a new
            // period or session, then widens the forming profile's price range to the bar's
            // rounded low and high and moves its end to this bar. Errors are logged at debug level
            // and swallowed.
            try
            {
                lock (_locker)
                {
                    // Custom sessions treat the settings' BeginTime and EndTime as times of day
                    // and compare them with the candle time shifted by Chart.TimeZone hours; when
                    // EndTime is after BeginTime the session lies within one day, otherwise it
                    // wraps past midnight.
                    if (parameters.Period == MarketProfiliesPeriod.Custom)
                    {
                        var candle = Candles[bar];
                        var candleTime = candle.BeginTime;
                        var candleTimeOfDay = candleTime.AddHours(Chart.TimeZone);

                        var isLongSession = parameters.EndTime > parameters.BeginTime;
                        var isExtended = IsExtendetSesion(candle.BeginTime, isLongSession);
                        // Reaching the stored session end closes the forming profile; the year-1
                        // check skips this until a session has started.
                        if (candleTimeOfDay >= _convertedSessionEndTime)
                        {
                            if (_convertedSessionEndTime.Year != 1) _element = null;
                        }

                        if (_lastCalculatedBar != bar)
                        {
                            _lastCalculatedBar = bar;

                            // A profile starts only on a bar inside the session window with none
                            // forming, and the previous profile's length is first added to the
                            // averages; bars outside the window with no profile forming add
                            // nothing.
                            if (isExtended && _element == null)
                            {
                                if (_listOfProfiles.Count != 0 && bar > 0)
                                {
                                    var profile = _listOfProfiles[_listOfProfiles.Count - 1];
                                    FinalizeProfileAverages(profile);
                                }

                                // The custom profile is created with the candle's own start as its
                                // end time.
                                _element = CreateElement(parameters, candle, bar, candle.BeginTime);
                                if (isLongSession)
                                {
                                    // Same-day session: with Begin 09:00 and End 17:00, a 10:30
                                    // bar gets an end of 17:00 that day.
                                    var convertedSessionEndTime = candleTimeOfDay.Date + parameters.BeginTime;
                                    _convertedSessionEndTime = convertedSessionEndTime.Date + parameters.EndTime;
                                }
                                else
                                {
                                    // Wrapping session: with Begin 22:00 and End 06:00, a 23:00
                                    // bar gives an end of 06:00 the next day, while a 02:00 bar
                                    // belongs to the session begun at 22:00 the day before and
                                    // ends at 06:00 today; an end that falls on Saturday moves two
                                    // days to Monday.
                                    var deltaDays = candleTimeOfDay.TimeOfDay >= parameters.BeginTime ? 0 : -1;
                                    var startSessionDate = candleTimeOfDay.Date.AddDays(deltaDays) + parameters.BeginTime;
                                    if (candleTimeOfDay.Date + parameters.BeginTime == candleTimeOfDay)
                                        startSessionDate = candleTimeOfDay.Date;
                                    _convertedSessionEndTime = startSessionDate.AddDays(1).Date + parameters.EndTime;
                                    if (_convertedSessionEndTime.DayOfWeek == DayOfWeek.Saturday)
                                        _convertedSessionEndTime =
                                            _convertedSessionEndTime.AddDays(2);
                                }

                                _listOfProfiles.Add(_element);
                                _listOfProfilesWithExtendedLines.Add(_element);
                            }
                        }

                        if (_element != null)
                        {
                            // The low is rounded down and the high up to the price scale grid
                            // before the range is widened.
                            var lminPrice = AbsolutePriceFixation(candle.Low, true, parameters.Scale);
                            var lmaxPrice = AbsolutePriceFixation(candle.High, false, parameters.Scale);

                            if (lminPrice < _element.FirstPrice)
                                _element.FirstPrice = lminPrice;

                            if (lmaxPrice > _element.SecondPrice)
                                _element.SecondPrice = lmaxPrice;

                            _element.SecondPos = bar;

                            UpdatePercent();
                        }
                    }
                    else
                    {
                        // Calendar and minute periods: the very first profile opens on the first
                        // bar handled.
                        if (_listOfProfiles.Count == 0)
                        {
                            _element = CreateElement(parameters, Candles[bar], bar);
                            _listOfProfiles.Add(_element);

                            _listOfProfilesWithExtendedLines.Add(_element);
                        }

                        var needNew = false;
                        var weekly = false;
                        var monthly = false;

                        // Week, month and day boundaries are decided by the exchange against the
                        // start time of the newest profile; Daily also sets the weekly flag so the
                        // time-based test below is skipped for it.
                        if (parameters.Period == MarketProfiliesPeriod.Weekly)
                        {
                            weekly = true;
                            needNew = Chart.Instrument.Exchange.IsNewWeek(_listOfProfiles[_listOfProfiles.Count - 1]._firstTime,
                                Candles[bar].BeginTime);
                        }
                        else if (parameters.Period == MarketProfiliesPeriod.Monthly)
                        {
                            monthly = true;
                            needNew = Chart.Instrument.Exchange.IsNewMonth(_listOfProfiles[_listOfProfiles.Count - 1]._firstTime,
                                Candles[bar].BeginTime);
                        }
                        else if (parameters.Period == MarketProfiliesPeriod.Daily)
                        {
                            weekly = true;
                            needNew = Chart.Instrument.Exchange.IsNewSession(_listOfProfiles[_listOfProfiles.Count - 1]._firstTime,
                                Candles[bar].BeginTime);
                        }
                        var startTime = GetStartTime(Candles[bar].BeginTime, parameters.Period);

                        // Other periods open a profile once the bar's period-aligned start reaches
                        // the forming profile's end time. Before that, the forming profile's end
                        // is set to the previous bar and its length enters the averages; bar 0
                        // skips this step.
                        if (needNew || !weekly && !monthly && startTime >= _element._secondTime)
                        {
                            if (_listOfProfiles.Count != 0 && bar > 0)
                            {
                                _element.SecondPos = bar - 1;
                                var profile = _listOfProfiles[_listOfProfiles.Count - 1];
                                FinalizeProfileAverages(profile);
                            }

                            _element = CreateElement(parameters, Candles[bar], bar);
                            _listOfProfiles.Add(_element);
                            _listOfProfilesWithExtendedLines.Add(_element);
                        }

                        var minPrice = AbsolutePriceFixation(Candles[bar].Low, true, parameters.Scale);
                        var maxPrice = AbsolutePriceFixation(Candles[bar].High, false, parameters.Scale);

                        if (minPrice < _element.FirstPrice)
                            _element.FirstPrice = minPrice;

                        if (maxPrice > _element.SecondPrice)
                            _element.SecondPrice = maxPrice;

                        _element.SecondPos = bar;

                        UpdatePercent();
                    }
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogDebug(this, e.Message);
            }
        }

        /// <summary>
        /// Snaps an integer price to a multiple of scale, lows down and highs up, and a low already
        /// on a multiple still drops one full step. With scale 5: low 12 gives 10, low 10 gives 5,
        /// high 12 gives 15 and high 10 stays 10. Scale 1 returns the price unchanged.
        /// </summary>
        private int AbsolutePriceFixation(int price, bool isLow, int scale)
        {
            if (scale == 1)
                return price;

            if (isLow)
            {
                var lresiduale = price % scale;
                if (lresiduale == 0)
                    return price - scale;

                return price - lresiduale;
            }

            var hresiduale = price % scale;
            if (hresiduale != 0)
                return price - hresiduale + scale;

            return price;
        }

        /// <summary>
        /// Same-day sessions include times from BeginTime up to but not including EndTime; wrapping
        /// sessions include times before EndTime or from BeginTime on, so with 22:00–06:00 both
        /// 23:00 and 02:00 count but 12:00 does not.
        /// </summary>
        private bool IsExtendetSesion(DateTime candleTime, bool isLongSession)
        {
            var candleTimeOfDay = candleTime.AddHours(Chart.TimeZone).TimeOfDay;
            if (isLongSession)
                return candleTimeOfDay >= Params.BeginTime && candleTimeOfDay < Params.EndTime;

            return candleTimeOfDay < Params.EndTime || candleTimeOfDay >= Params.BeginTime;
        }

        /// <summary>
        /// Turns off the additional proportion on a finished profile and adds its bar length to the
        /// running average, which uses integer division: lengths 10 and 15 give 25 / 2 = 12.
        /// </summary>
        private void FinalizeProfileAverages(IMarketProfilesElement profile)
        {
            profile.UseAdditionalProportion = false;
            var length = profile.SecondPos - profile.FirstPos;
            profilesFirstPosSum += length;
            profilesLongCount++;
            profilesLongPositionSum = profilesFirstPosSum / profilesLongCount;
        }

        /// <summary>
        /// Rates how far the forming profile is through its period against the average finished
        /// length. With no finished profiles it reports 100; otherwise bars covered (at least 1) ×
        /// 100 / average, kept within 1..100, so 6 bars against an average of 12 gives 50.
        /// </summary>
        private void UpdatePercent()
        {
            if (profilesLongPositionSum == 0)
            {
                _element.PercentComplete = 100;
                return;
            }

            var diff = Math.Max(1, _element.SecondPos - _element.FirstPos);
            var progress = Math.Min(100, Math.Max(1, diff * 100 / profilesLongPositionSum));
            _element.PercentComplete = progress;
        }

        /// <summary>
        /// Gives a calendar or minute profile its end time: the period's numeric value is taken as
        /// minutes from the aligned start, less one millisecond, so a 10:00 start with a value of
        /// 60 ends at 10:59:59.999. Monthly profiles instead end at the last millisecond of the
        /// candle's calendar month.
        /// </summary>
        private IMarketProfilesElement CreateElement(MarketProfiliesSettings parameters, Candle candle, int bar)
        {
            var itemsInPeriod = (int)parameters.Period;

            var startTime = GetStartTime(candle.BeginTime, parameters.Period);
            DateTime endTime;

            var loadDateTime = startTime.AddMinutes(itemsInPeriod);
            endTime = loadDateTime.AddMilliseconds(-1);

            if (parameters.Period == MarketProfiliesPeriod.Monthly)
            {
                var firstDayOfMonth = new DateTime(candle.BeginTime.Year, candle.BeginTime.Month, 1);
                var lastDayOfMonth = firstDayOfMonth.AddMonths(1);

                endTime = lastDayOfMonth.AddMilliseconds(-1);
            }

            return CreateElement(parameters, candle, bar, endTime);
        }

        /// <summary>
        /// Created through the chart; with AutoProportion on, the new profile starts with the
        /// current shared maximum as its proportion.
        /// </summary>
        private IMarketProfilesElement CreateElement(MarketProfiliesSettings parameters, Candle candle, int bar, DateTime endTime)
        {
            var element = Chart.CreatMarketProfilesElement(parameters, candle, bar, endTime);

            if (Params.AutoProportion)
                SetProportion(element);

            return element;
        }

        /// <summary>
        /// Aligns a time to the start of its period through the exchange, using the period's
        /// numeric value as minutes.
        /// </summary>
        private DateTime GetStartTime(DateTime time, MarketProfiliesPeriod period)
        {
            var span = TimeSpan.FromMinutes((int)period);
            return Instrument.CoreExchange.GetCandleOpenTime(time, span);
        }

        /// <summary>
        /// Draws every profile except the forming one, which Draw renders separately for each
        /// layout.
        /// </summary>
        private void RenderHistografRenderer(RenderContext context)
        {
            lock (_locker)
            {
                foreach (var profile in _listOfProfiles)
                    if (profile != _element)
                        profile.Render(context);
            }
        }

        //Для правильного удаления, занятых элементом ресурсов
        public override void Delete()
        {
            // Unsubscribes from the instrument stored at construction, then deletes and drops
            // every profile; failures are logged, and base.Delete still runs.
            try
            {
                if (_instrument != null)
                    _instrument.OnNewTick -= Instrument_OnNewTick;

                lock (_locker)
                {
                    _listOfProfiles.ForEach(x => x.Delete());
                    _listOfProfiles.Clear();
                    _listOfProfilesWithExtendedLines.Clear();
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogError(this, "Indicator deletion failed", e, true);
            }

            base.Delete();
        }

        /// <summary>
        /// Keeps the latest mouse position so a hotkey can act on the profile at the cursor.
        /// </summary>
        public override bool ProcessMouseMove(RenderControlMouseEventArgs a)
        {
            toshow = a;
            return base.ProcessMouseMove(a);
        }

        /// <summary>
        /// Once any mouse position is known, a configured hotkey asks each profile in order to
        /// split at that point; the first that succeeds triggers a redraw and the key counts as
        /// handled, otherwise false is returned.
        /// </summary>
        public override bool ProcessKeyDown(KeyEventArgs a)
        {
            if (Params.HotKeys.Contains(a.Key) && toshow != null)
                lock (_locker)
                {
                    foreach (var profile in _listOfProfiles)
                        if (profile.TrySplitPeriod(toshow.X, toshow.Y))
                        {
                            Chart.DrawNow(ChartControl.ChartChangedArgs.ChartCoordinatesChanged);
                            return true;
                        }
                }

            return false;
        }

        #endregion
    }
}
