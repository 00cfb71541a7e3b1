/*
 * Plots buy and sell arrows from high-activity price levels, guided by a zigzag trend, and can
 * raise alerts. Each call to OnCalculate updates an EMA of a volume or delta measure from DV. At
 * clock-aligned bars it scans back to the previous scan for the bar with the largest measure. If
 * that measure beats the EMA times the sensitivity factor, its peak price becomes the signal
 * level. An arrow is plotted once price moves a set distance through that level, with an optional
 * alert and Telegram message on the latest closed bar. The zigzag state (_zdir, _lastHBar,
 * _lastLBar) picks the delta side and arrow direction, and every trend reversal clears the signal
 * level.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Windows.Media;
using BRARIVIA.Attributes;
using BRARIVIA.Rendering.Settings;
using OBVENO.Indicators.Filters;
using OBVENO.Indicators.Drawing;
using D = System.Drawing;
using M = System.Windows.Media;
using OBVENO.DataFeedsCore;

namespace OBVENO.Indicators.Technical
{
    [DisplayName("Intraday Trader")]
    [Category("Trading Algorithms")]
    [FeatureId("D1AAAD93-9BFC-4490-A5F7-45579FF93242F")]
    public class IAAMTZ : Indicator
    {
        #region Enums
        /// <summary>
        /// Chooses the clock cadence for level scans: Daytrade scans at each full hour, Longterm at
        /// each full even hour, Intraday at each full five-minute mark.
        /// </summary>
        public enum ProcessMode
        {
            Longterm = 0,
            Daytrade = 1,
            Intraday = 2,
        }
        /// <summary>
        /// Selects which per-bar measure DV returns and which price-info the scan reads from the
        /// winning bar.
        /// </summary>
        public enum VDMode
        {
            Volume = 0,
            Delta_Absolute = 1,
            Delta_Negative = 2,
            Delta_Positive = 3,
        }
        /// <summary>
        /// Unit of the zigzag reversal distance set by Percentage.
        /// </summary>
        public enum ZZMode
        {
            Percent = 0,
            Ticks = 1,
        }
        /// <summary>
        /// Unit of the signal distance set by RevChange.
        /// </summary>
        public enum ReverseMode
        {
            Percent = 0,
            Ticks = 1,
        }
        #endregion

        #region Fields
        private const string _indID    = "IAAMTZ";
        private const string _ver      = "v191005";
        private          ProcessMode   _sigMode       = ProcessMode.Daytrade;
        private          VDMode        _vdMode        = VDMode.Delta_Positive;
        private          Color         _pColor        = Colors.Red;
        private          Color         _nColor        = Colors.Blue;
        /// <summary>
        /// Offset in ticks between an arrow and the bar's high or low.
        /// </summary>
        private          int           _sigShift      = 2;
        /// <summary>
        /// EMA of DV per bar, used as the baseline a scanned maximum must reach.
        /// </summary>
        private readonly ValueDataSeries vEMADS;
        private          decimal       _volEMAFactor  = 1M;
        /// <summary>
        /// EMA period; with 180 the smoothing weight is 2/181, about 0.011.
        /// </summary>
        private          int           _volEMAPeriod  = 180;
        private readonly ValueDataSeries sigDSup;
        private readonly ValueDataSeries sigDSdn;
        /// <summary>
        /// Receives the price of each scan's winning level at that scan's bar index.
        /// </summary>
        private readonly ValueDataSeries sigDSpoc;
        private          decimal       _revchange     = 1M;
        private          bool          _POCLfilter    = false;
        private          int           _POCwidth      = 0;
        private          int           _sigBarShift   = 0;
        private          int           _pocZone       = 0;
        /// <summary>
        /// _prevSigBar is where the next scan window ends (inclusive), _curSigBar is the last bar
        /// scanned and _nextSigBar is the bar on which the next scan may run.
        /// </summary>
        private          int           _prevSigBar    = 0;
        private          int           _curSigBar     = 0;
        private          int           _nextSigBar    = 0;
        private          int           _maxVolBar     = 0;
        private          int           _alertBar      = 0;
        /// <summary>
        /// Largest DV found in the current scan window; _maxVolBar holds its bar index.
        /// </summary>
        private          decimal       _curMaxVol     = 0;
        private          decimal       _percentage    = 1M;
        private readonly ValueDataSeries _zigzagDS;
        private          ReverseMode   _revMode       = ReverseMode.Percent;
        private          ZZMode        _zzMode        = ZZMode.Percent;
        /// <summary>
        /// _siglevel is the live signal level and _lastsiglev the level that last produced an
        /// arrow; both use 0 to mean "none".
        /// </summary>
        private          decimal       _lastsiglev    = 0M;
        private          decimal       _siglevel      = 0M;
        /// <summary>
        /// Zigzag direction: 1 up, -1 down, 0 before the first trend is known.
        /// </summary>
        private          int           _zdir          = 0;
        private          int           _lastHBar      = 0;
        private          int           _lastLBar      = 0;
        private          bool          _strongLev     = false;
        #endregion

        #region Properties
        [Display(Name = "Alert Sound File", GroupName = "Alert", Order = 20)]
        public string AlertFile
        { get; set; } = "alert1";
        [Display(Name = "Alert Message", GroupName = "Alert", Order = 30)]
        public string AlertMessage
        { get; set; } = "";
        [Display(Name = "Color Font", GroupName = "Alert", Order = 40)]
        public Color AlertForeColor
        { get; set; } = System.Windows.Media.Color.FromArgb(255, 247, 249, 249);
        [Display(Name = "Color BackGround", GroupName = "Alert", Order = 50)]
        public Color AlertBGColor
        { get; set; } = System.Windows.Media.Color.FromArgb(255, 75, 72, 72);

        /// <summary>
        /// Each of these setters calls RecalculateValues, so changing a setting rebuilds every bar
        /// from bar 0.
        /// </summary>
        [Category("Drawing"), DisplayName("Trend in")]
        [Display(Order = 100)]
        public ZZMode CalcMode
        {
            get { return _zzMode; }
            set
            {
                _zzMode = value;
                RecalculateValues();
            }
        }
        [Category("Drawing"), DisplayName("ATR Trend")]
        [Display(Order = 105)]
        public decimal Percentage
        {
            get { return _percentage; }
            set
            {
                _percentage = value;
                RecalculateValues();
            }
        }
        [Category("Drawing"), DisplayName("Signal in")]
        [Display(Order = 110)]
        public ReverseMode RevMode
        {
            get { return _revMode; }
            set
            {
                _revMode = value;
                RecalculateValues();
            }
        }
        [Category("Drawing"), DisplayName("ATR Signal")]
        [Display(Order = 115)]
        public decimal RevChange
        {
            get { return _revchange; }
            set
            {
                _revchange = value;
                RecalculateValues();
            }
        }
        [Category("Drawing"), DisplayName("SignalMode")]
        [Display(Order = 4)]
        public ProcessMode SignalMode
        {
            get { return _sigMode; }
            set
            {
                _sigMode = value;
                RecalculateValues();
            }
        }
        [Category("Drawing"), DisplayName("Signal sensitivity")]
        [Display(Order = 5)]
        public decimal VolEMAFactor
        {
            get { return _volEMAFactor; }
            set
            {
                // Negative factors are ignored and the old value stays; a factor of 0 lets every
                // scan maximum pass the EMA test.
                if (value < 0)
                    return;
                _volEMAFactor = value;
                RecalculateValues();
            }
        }
        [Category("Drawing")]
        public int SignalArrowShift
        {
            get { return _sigShift; }
            set
            {
                _sigShift = value;
                RecalculateValues();
            }
        }
        [Display(Name = "Active", GroupName = "Alert", Order = 10)]
        public bool UseAlert
        { get; set; }
        #endregion

        #region Telegram
        [Display(Name = "Telegram Alert Active", GroupName = "Alert", Order = 110)]
        public bool UseAlertTelegram
        { get; set; }
        [Display(Name = "Telegram Alert Message", GroupName = "Alert", Order = 120)]
        public string AlertMessageTelegram
        { get; set; } = "";
        [Display(Name = "Telegram Client ID", GroupName = "Alert", Order = 130)]
        public string ClientIDTelegram
        { get; set; } = "";
        private string _telToken = "<TELEGRAM_BOT_TOKEN>";
        #endregion

        /// <summary>
        /// Reuses the base class's first series as the buy-arrow series, then adds the sell arrows
        /// and zigzag line; vEMADS and sigDSpoc are held as fields and filled during calculation.
        /// </summary>
        public  IAAMTZ() : base(true)
        {
            sigDSup = (ValueDataSeries)DataSeries[0];
            sigDSup.Name = "Signal buy";
            sigDSup.Color = Colors.Green;
            sigDSup.Width = 1;
            sigDSup.VisualType = VisualMode.UpArrow;

            sigDSdn = new ValueDataSeries("Signal sell")
            {
                VisualType = VisualMode.DownArrow,
                Color = Colors.Red,
                Width = 1
            };
            DataSeries.Add(sigDSdn);

            sigDSpoc = new ValueDataSeries("Best Level")
            {
                VisualType = VisualMode.Dash,
                Color = Colors.Blue,
                Width = 3
            };

            vEMADS = new ValueDataSeries("vEMA")
            {
                VisualType  = VisualMode.Line
            };
            DenyToChangePanel = true;
            _zigzagDS = new ValueDataSeries("ZigZag")
            {
                Color = Colors.Gray,
                LineDashStyle = LineDashStyle.Solid,
                VisualType = VisualMode.Line,
                Width = 2
            };
            DataSeries.Add(_zigzagDS);
        }

        /// <summary>
        /// Clears the zigzag state before a full recalculation; the signal state is cleared
        /// separately when bar 0 is calculated.
        /// </summary>
        protected override void OnRecalculate()
        {
            _zdir = 0;
            _lastHBar = 0;
            _lastLBar = 0;
            base.OnRecalculate();
        }

        /// <summary>
        /// Maps position linearly from start to stop over steps points. Example: start 100, stop
        /// 110, steps 3 gives 100, 105, 110 at positions 0, 1, 2.
        /// </summary>
        decimal Linear(decimal start, decimal stop, int steps, int position)
        {
            if (steps > 1)
                return start + (stop - start) * position / (steps - 1);
            else
                return start + (stop - start) * position / steps;
        }

        private System.Drawing.Color ConvertColor(System.Windows.Media.Color input)
        {
            return System.Drawing.Color.FromArgb(input.A, input.R, input.G, input.B);
        }

        protected override void OnDispose()
        {
            base.OnDispose();
        }

        /// <summary>
        /// Reads one bar's activity under _vdMode. Example: MinDelta -300, MaxDelta 120 gives 300
        /// for Delta_Absolute, 300 for Delta_Negative and 120 for Delta_Positive.
        /// </summary>
        public decimal DV(IndicatorCandle curBar)
        {
            decimal dVolume = 0;
            switch (_vdMode)
            {
                case VDMode.Volume:
                    dVolume = curBar.Volume;
                    break;
                case VDMode.Delta_Absolute:
                    dVolume = Math.Max(Math.Abs(curBar.MinDelta), Math.Abs(curBar.MaxDelta));
                    break;
                case VDMode.Delta_Negative:
                    dVolume = Math.Abs(curBar.MinDelta);
                    break;
                case VDMode.Delta_Positive:
                    dVolume = Math.Abs(curBar.MaxDelta);
                    break;
            }
            return dVolume;
        }

        protected override void OnCalculate(int bar, decimal value)
        {
            var curBar = GetCandle(bar);
            var levels = curBar.MaxVolumePriceInfo;

            // The EMA for this bar uses the _vdMode left by the previous bar, because the mode is
            // only reassigned further down.
            if (_volEMAPeriod > 0)
            {
                if (bar == 0)
                    vEMADS[bar] = DV(curBar);
                else
                    vEMADS[bar] = DV(curBar) * (2M / (1 + _volEMAPeriod)) + (1M - (2M / (1 + _volEMAPeriod))) * vEMADS[bar - 1];
            }

            // Bar 0 seeds the EMA and resets the scan and signal state; nothing else is computed
            // for it.
            if (bar == 0)
            {
                _prevSigBar = _curSigBar = _nextSigBar = _alertBar = 0;
                _lastsiglev = _siglevel = 0M;
                return;
            }

            // An up trend looks at positive delta, otherwise negative delta, for both the EMA and
            // the coming scan.
            _vdMode = (_zdir == 1) ? VDMode.Delta_Positive : VDMode.Delta_Negative;
            switch (_sigMode)
            {
                case ProcessMode.Daytrade:
                    // Marks a bar stamped exactly at :00:00 as the next scan bar, offset by
                    // _sigBarShift.
                    if (curBar.Time.Minute == 0)
                        if (curBar.Time.Second == 0)
                            _nextSigBar = bar + _sigBarShift;
                    break;
                case ProcessMode.Longterm:
                    if (curBar.Time.Hour % 2 == 0)
                        if (curBar.Time.Minute == 0)
                            if (curBar.Time.Second == 0)
                                _nextSigBar = bar + _sigBarShift;
                    break;
                case ProcessMode.Intraday:
                    if (curBar.Time.Minute % 5 == 0)
                        if (curBar.Time.Second == 0)
                            _nextSigBar = bar + _sigBarShift;
                    break;
            }

            if (bar == _nextSigBar && bar != _curSigBar)
            {
                // Repeated calls for the same bar skip this scan, so the same window is not
                // scanned twice.
                _curSigBar = bar;
                _curMaxVol = 0M;
                decimal sumVol = 0M;
                IndicatorCandle candle;
                decimal curVol;
                // Walks back from the previous bar to the last scan bar inclusive. Only a strictly
                // larger DV moves _maxVolBar, so ties keep the most recent bar. If nothing exceeds
                // 0, the earlier _maxVolBar is kept.
                for (int i = bar-1; i >= _prevSigBar; i--)
                {
                    candle = GetCandle(i);
                    curVol = DV(candle);
                    sumVol += curVol;
                    if (curVol > _curMaxVol)
                    {
                        _maxVolBar = i;
                        _curMaxVol = curVol;
                    }
                }
                candle = GetCandle(_maxVolBar);
                // Chooses the price-info matching the current measure, so the level is where the
                // winning bar's volume or delta peaked.
                switch (_vdMode)
                {
                    case VDMode.Volume:
                        levels = candle.MaxVolumePriceInfo;
                        break;
                    case VDMode.Delta_Absolute:
                        if (Math.Abs(candle.MinDelta) > Math.Abs(candle.MaxDelta))
                            levels = candle.MaxNegativeDeltaPriceInfo;
                        else
                            levels = candle.MaxPositiveDeltaPriceInfo;
                        break;
                    case VDMode.Delta_Negative:
                        levels = candle.MaxNegativeDeltaPriceInfo;
                        break;
                    case VDMode.Delta_Positive:
                        levels = candle.MaxPositiveDeltaPriceInfo;
                        break;
                }
                sigDSpoc[_maxVolBar] = levels.Price;
                // Qualifies the level when the window maximum reaches the EMA at that bar times
                // the factor. Example: EMA 200, factor 1.5, needs at least 300.
                var pocLvl = (_curMaxVol >= vEMADS[_maxVolBar] * _volEMAFactor);
                // A touch-limited horizontal line is drawn only when a width is set, and then
                // either for every level or, with the filter on, only for qualified ones.
                if (_POCwidth > 0)
                    if (pocLvl && _POCLfilter || !_POCLfilter)
                    {
                        D.Pen myPen;
                        if (_vdMode == VDMode.Delta_Negative)
                            myPen = new D.Pen(System.Drawing.Color.FromArgb(_nColor.A, _nColor.R, _nColor.G, _nColor.B), _POCwidth);
                        else
                            myPen = new D.Pen(System.Drawing.Color.FromArgb(_pColor.A, _pColor.R, _pColor.G, _pColor.B), _POCwidth);
                        var horLinTill = new LineTillTouch(_maxVolBar, levels.Price, myPen);
                        HorizontalLinesTillTouch.Add(horLinTill);
                    }
                // The first qualified level is taken as is. After that, an up trend only accepts a
                // higher level and a down trend only a lower one. With _strongLev set, the bar's
                // open must also lie more than _pocZone ticks beyond the level.
                if (pocLvl)
                {
                    if (_siglevel == 0M)
                        _siglevel = levels.Price;
                    else
                        if (_zdir == 1)
                        {
                            if ((!_strongLev || (_strongLev && curBar.Open > (levels.Price + _pocZone * TickSize))) && levels.Price > _siglevel)
                                _siglevel = levels.Price;
                        }
                        else
                        {
                            if ((!_strongLev || (_strongLev && curBar.Open < (levels.Price - _pocZone * TickSize))) && levels.Price < _siglevel)
                                _siglevel = levels.Price;
                        }
                }
                // The next scan window starts from this bar.
                _prevSigBar = bar;
            }

            // Tests for an arrow only while a level exists that has not yet produced one. Setting
            // _lastsiglev after an arrow stops repeats until the level changes.
            if (_siglevel != 0 && _siglevel != _lastsiglev)
            {
                decimal _pivotcand = 0M;
                if (_zdir == 1)
                {
                    // Sell distance. Example: Percent with low 4000 and RevChange 1 needs the low
                    // at least 40 below the level; Ticks with RevChange 4 and tick 0.25 needs 1.0.
                    if (_revMode == ReverseMode.Percent)
                        _pivotcand = curBar.Low * _revchange / 100;
                    else if (_revMode == ReverseMode.Ticks)
                        _pivotcand = _revchange * TickSize;
                    if (_siglevel - curBar.Low >= _pivotcand)
                    {
                        _lastsiglev = _siglevel;
                        sigDSdn[bar] = (curBar.High) + _sigShift * TickSize;
                        // Alerts fire only on the bar just before CurrentBar, and at most once per
                        // bar via _alertBar, so history recalculation stays silent.
                        if (UseAlert && bar == (CurrentBar - 1) && bar != _alertBar)
                        {
                            AddAlert(AlertFile, Instrument, "IAAMTZ Sell: " + AlertMessage, AlertBGColor, AlertForeColor);
                            _alertBar = bar;
                            if (UseAlertTelegram)
                            {
                                // An empty or blank chat id skips the Telegram send.
                                var telChat = ClientIDTelegram.Trim();
                                if (telChat.Length > 0)
                                    TelSendMessage(telChat, $"{_indID} Sell: {Instrument} {curBar.Close} {AlertMessage}");
                            }
                        }
                    }
                } else
                {
                    // Mirror of the sell test for a down trend, or for no trend yet: a buy arrow
                    // when the high rises at least the distance above the level.
                    if (_revMode == ReverseMode.Percent)
                        _pivotcand = curBar.High * _revchange / 100;
                    else if (_revMode == ReverseMode.Ticks)
                        _pivotcand = _revchange * TickSize;
                    if (curBar.High - _siglevel >= _pivotcand)
                    {
                        _lastsiglev = _siglevel;
                        sigDSup[bar] = (curBar.Low) - _sigShift * TickSize;
                        if (UseAlert && bar == (CurrentBar - 1) && bar != _alertBar)
                        {
                            AddAlert(AlertFile, Instrument, "IAAMTZ Buy: " + AlertMessage, AlertBGColor, AlertForeColor);
                            _alertBar = bar;
                            if (UseAlertTelegram)
                            {
                                var telChat = ClientIDTelegram.Trim();
                                if (telChat.Length > 0)
                                    TelSendMessage(telChat, $"{_indID} Buy: {Instrument} {curBar.Close} {AlertMessage}");
                            }
                        }
                    }
                }
            }

            // Extremes of the last recorded swing high and low bars; both start at bar 0.
            decimal hh = GetCandle(_lastHBar).High;
            decimal ll = GetCandle(_lastLBar).Low;
            decimal _devBar = 0M;
            // initialize
            if (_zdir == 0)
            {
                // The first trend is set by a bar that makes both a higher high and a higher low
                // than bar 0, or both a lower low and a lower high.
                if (curBar.High > GetCandle(0).High && curBar.Low > GetCandle(0).Low)
                {
                    _zdir = 1;
                    _lastHBar = bar;
                }
                else if (curBar.Low < GetCandle(0).Low && curBar.High < GetCandle(0).High)
                {
                    _zdir = -1;
                    _lastLBar = bar;
                }
            }
            // current trend bullish...
            else if (_zdir == 1)
            {
                // Reversal distance from the swing high. Example: Percent with hh 4000 and
                // Percentage 1 gives 40, so a bar below the high whose low is at most 3960 turns
                // the trend down.
                if (_zzMode == ZZMode.Percent)
                    _devBar = hh * _percentage / 100;
                else if (_zzMode == ZZMode.Ticks)
                    _devBar = _percentage * TickSize;
                // A new high only moves the swing-high bar; a high equal to hh neither extends nor
                // reverses.
                if (curBar.High > hh)
                {
                    _lastHBar = bar;
                }
                else if (curBar.High < hh && hh - _devBar >= curBar.Low)
                {
                    // Reversal clears both signal levels so the new direction starts without a
                    // level, then draws the finished up leg as a straight line and marks this bar
                    // as the new swing low.
                    _zdir = -1;
                    _siglevel = 0M;
                    _lastsiglev = 0M;
                    // draw segment
                    for (int i = _lastLBar; i <= _lastHBar; i++)
                        _zigzagDS[i] = Linear(ll, hh, _lastHBar - _lastLBar + 1, i - _lastLBar);
                    _lastLBar = bar;
                }
            }
            // current trend bearish...
            else if (_zdir == -1)
            {
                // Mirror of the up-trend logic: the distance is measured up from the swing low,
                // and a reversal draws the finished down leg.
                if (_zzMode == ZZMode.Percent)
                    _devBar = ll * _percentage / 100;
                else if (_zzMode == ZZMode.Ticks)
                    _devBar = _percentage * TickSize;
                if (curBar.Low < ll)
                {
                    _lastLBar = bar;
                }
                else if (curBar.Low > ll && ll + _devBar <= curBar.High)
                {
                    _zdir = 1;
                    _siglevel = 0M;
                    _lastsiglev = 0M;
                    for (int i = _lastHBar; i <= _lastLBar; i++)
                        _zigzagDS[i] = Linear(hh, ll, _lastLBar - _lastHBar + 1, i - _lastHBar);
                    _lastHBar = bar;
                }
            }

            // On the newest bar, draws the still-open leg from the last pivot to this bar's
            // extreme. Earlier calls leave that stretch of the series as it was.
            if (bar == CurrentBar - 1)
            {
                if (_zdir == 1)
                {
                    for (int i = _lastLBar; i <= bar; i++)
                        _zigzagDS[i] = Linear(GetCandle(_lastLBar).Low, curBar.High, (bar - _lastLBar) + 1, i - _lastLBar);
                    return;
                }
                else if (_zdir == -1)
                {
                    for (int i = _lastHBar; i <= bar; i++)
                        _zigzagDS[i] = Linear(GetCandle(_lastHBar).High, curBar.Low, (bar - _lastHBar) + 1, i - _lastHBar);
                }
            }
        }

        #region TelWeb
        /// <summary>
        /// Sends text to a chat through the Telegram Bot API sendMessage call, with the chat id and
        /// text URL-escaped and null treated as empty. The request is a synchronous GET, so
        /// OnCalculate waits for it. Any exception yields null; otherwise the response body is
        /// returned.
        /// </summary>
        public string TelSendMessage(string destID, string text)
        {
            var url = $"https://api.telegram.org/bot{_telToken}/sendMessage?chat_id={Uri.EscapeDataString(destID ?? "")}&text={Uri.EscapeDataString(text ?? "")}";
            WebClient client = new WebClient();
            string response = null;
            try
            {
                response = client.DownloadString(url);
            }
            catch
            {
                return null;
            }
            return response;
        }
        #endregion
    }
}
