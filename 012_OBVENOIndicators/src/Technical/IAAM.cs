/*
 * Marks a best level at the price of the strongest bar between clock-based checkpoints and turns
 * it into buy or sell arrows, with optional alerts. OnCalculate keeps an exponential average of
 * the measure DV picks for each bar. At each checkpoint it scans the bars since the previous
 * checkpoint for the largest DV value and takes that bar's max-volume or max-delta price, chosen
 * by the same mode. That price is stored, may be drawn as a line lasting until price touches it,
 * and is compared with the checkpoint bar's open to pick a direction. Alerts fire only for the bar
 * at CurrentBar - 1, at most once per bar, and can also post to Telegram through TelSendMessage.
 */
namespace OBVENO.Indicators.Technical
{
    using OBVENO.Indicators;
    using OBVENO.Indicators.Drawing;
    using BRARIVIA.Attributes;
    using BRARIVIA.Localization;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Net;
    using System.Windows.Media;

    [DisplayName("IAAM")]
    [Category("Trading Algorithms")]
    [FeatureId("D1AAAD93-9BFC-4490-A5F7-45579FF0000")]
    public class IAAM : Indicator
    {
        // telegram
        const string _indID = "IAAM";
        const string _ver = "v190519";
        /// <summary>
        /// Inserted into the Bot API path by TelSendMessage.
        /// </summary>
        private string _telToken = "<telegram-bot-token>";

        /// <summary>
        /// Per-bar exponential average of DV, filled in OnCalculate and read at the max bar to
        /// judge whether that bar stands out.
        /// </summary>
        private readonly ValueDataSeries vEMADS;

        /// <summary>
        /// Selects both the per-bar measure DV returns and which price level of the winning bar
        /// becomes the best level.
        /// </summary>
        public enum VDMode { Volume, Delta_Absolute, Delta_Negative, Delta_Positive }
        VDMode _vdMode;

        /// <summary>
        /// Checkpoint schedule by bar time: Daytrade_M5 at hh:00:00, Swing_M30 at hh:00:00 of even
        /// hours, Shortterm_S30 every 5 minutes and Shortterm2_S30 every 10 minutes, each at second
        /// 0.
        /// </summary>
        public enum ProcessMode { Swing_M30, Daytrade_M5, Shortterm_S30, Shortterm2_S30 };
        ProcessMode _sigMode = ProcessMode.Daytrade_M5;
        /// <summary>
        /// Added to a checkpoint bar index to give the bar on which the window is processed.
        /// </summary>
        int _sigBarShift;

        // signals
        readonly ValueDataSeries sigDSup;
        readonly ValueDataSeries sigDSdn;
        // POC
        Color _pColor = Colors.Blue;
        /// <summary>
        /// Holds the best-level price at the index of the winning bar.
        /// </summary>
        readonly ValueDataSeries sigDSpoc;
        /// <summary>
        /// When true, best-level lines are drawn only for windows that pass the strength test f;
        /// when false, every processed window draws one.
        /// </summary>
        bool _POCLfilter = true;
        int _POCwidth = 2;
        /// <summary>
        /// Ticks between the candle extreme and the arrow; a buy arrow sits below the high, e.g.
        /// high 100.00, shift 20 and tick 0.25 give 95.00.
        /// </summary>
        int _sigShift = 20;

        /// <summary>
        /// Margin in ticks that the open must clear beyond the best level before a direction is
        /// chosen.
        /// </summary>
        int _pocZone;
        /// <summary>
        /// Start of the scan window, inclusive; moves to each processed checkpoint.
        /// </summary>
        int _prevSigBar;
        /// <summary>
        /// Last processed checkpoint, so repeated calls for the same live bar do not rescan.
        /// </summary>
        int _curSigBar;
        int _nextSigBar;
        /// <summary>
        /// Index of the largest DV in the window; keeps its previous value when no bar in the
        /// window exceeds zero.
        /// </summary>
        int _maxVolBar;
        /// <summary>
        /// Last bar that raised an alert, so recalculating that bar stays silent.
        /// </summary>
        int _alertBar;

        decimal _volEMAFactor = 1.00M;
        /// <summary>
        /// Smoothing length N of the DV average; 0 turns the average and its test off.
        /// </summary>
        int _volEMAPeriod = 180;

        decimal _volMin, _volSumMin, _curMaxVol;

        /// <summary>
        /// Reuses the base's first series as the buy-arrow series and appends the sell-arrow
        /// series.
        /// </summary>
        public IAAM()
            : base(true)
        {
            // signals
            sigDSup = (ValueDataSeries) DataSeries[0];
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
            // POC(best level)
            sigDSpoc = new ValueDataSeries("Best Level")
            {
                VisualType = VisualMode.Hash,
                Color = System.Windows.Media.Colors.Blue,
                Width = 3
            };
            // other
            vEMADS = new ValueDataSeries("vEMA") { VisualType = VisualMode.OnlyValueOnAxis };
        }

        protected override void OnDispose()
        {
            base.OnDispose();
        }

        /// <summary>
        /// Returns the measure chosen by _vdMode: total volume, or the magnitude of the bar's
        /// extreme delta. For MinDelta -300 and MaxDelta 120, Delta_Absolute and Delta_Negative
        /// give 300 and Delta_Positive gives 120. Every result is zero or above.
        /// </summary>
        public decimal DV(IndicatorCandle cBar)
        {
            var v = 0m;
            switch (_vdMode)
            {
                case VDMode.Volume:
                    v = cBar.Volume; break;
                case VDMode.Delta_Absolute:
                    v = Math.Max(Math.Abs(cBar.MinDelta), Math.Abs(cBar.MaxDelta)); break;
                case VDMode.Delta_Negative:
                    v = Math.Abs(cBar.MinDelta); break;
                case VDMode.Delta_Positive:
                    v = Math.Abs(cBar.MaxDelta); break;
            }

            return v;
        }

        /// <summary>
        /// Per bar: update the average, mark a checkpoint if the bar time matches the schedule, and
        /// on the trigger bar pick the window's strongest bar, store its level and test the open
        /// against it.
        /// </summary>
        protected override void OnCalculate(int bar, decimal value)
        {
            var cBar = GetCandle(bar);
            var PriceInfo = cBar.MaxVolumePriceInfo;
            if (_volEMAPeriod > 0)
            {
                if (bar == 0)
                {
                    // Seeds the average with the first bar's own value.
                    vEMADS[bar] = DV(cBar);
                }
                else
                {
                    // Weight 2/(N+1); with N = 180 it is about 0.011, so a DV of 1000 after an
                    // average of 500 moves the average to about 505.5.
                    var ema = 2.0m / (1 + _volEMAPeriod);
                    vEMADS[bar] = DV(cBar) * ema + (1 - ema) * vEMADS[bar - 1];
                }
            }

            // Resets all window state at bar 0 so a full recalculation starts clean, and skips the
            // checkpoint logic for that bar.
            if (bar == 0)
            {
                _prevSigBar = _curSigBar = _nextSigBar = _alertBar = 0; return;
            }

            switch (_sigMode)
            {
                case ProcessMode.Daytrade_M5:
                    // Requires an exact on-the-hour timestamp, so only bars opening at hh:00:00
                    // mark a checkpoint.
                    if (cBar.Time.Minute == 0)   // Every 0 minute
                    {
                        if (cBar.Time.Second == 0) _nextSigBar = bar + _sigBarShift; //Process when closed candle
                    }
                    break;
                case ProcessMode.Swing_M30:
                    if ((cBar.Time.Hour % 2) == 0)   // Every 2nd Hour
                    {
                        if (cBar.Time.Minute == 0)
                        {
                            if (cBar.Time.Second == 0) _nextSigBar = bar + _sigBarShift; //Process when closed candle
                        }
                    }
                    break;
                case ProcessMode.Shortterm_S30:
                    if ((cBar.Time.Minute % 5) == 0)   // Every 5th Minute
                    {
                        if (cBar.Time.Second == 0) _nextSigBar = bar + _sigBarShift; //Process when closed candle
                    }
                    break;
                case ProcessMode.Shortterm2_S30:
                    if ((cBar.Time.Minute % 10) == 0)   // Every 10th Minute
                    {
                        if (cBar.Time.Second == 0) _nextSigBar = bar + _sigBarShift; //Process when closed candle
                    }
                    break;
            }

            // Processing happens only on the trigger bar; other bars just extend the window.
            if (bar == _nextSigBar)
            {
                // OnCalculate can run many times for the same live bar, and this stops the window
                // from being processed twice.
                if (bar == _curSigBar) return;
                _curSigBar = bar;
                // Find Max Vol in period
                _curMaxVol = 0;
                var totalV = 0m;
                decimal cVol = 0;
                // Scans from bar - 1 back to _prevSigBar, so the checkpoint bar itself opens the
                // next window. The strict > keeps the newest bar on ties, because the loop visits
                // newer bars first.
                for (var i = bar - 1; i >= _prevSigBar; i--)
                {
                    IndicatorCandle iBar = GetCandle(i);
                    cVol = DV(iBar);
                    totalV = totalV + cVol;
                    if (cVol > _curMaxVol)
                    {
                        _maxVolBar = i;
                        _curMaxVol = cVol;
                    }
                }
                var maxBar = GetCandle(_maxVolBar);
                switch (_vdMode)
                {
                    case VDMode.Volume:
                        PriceInfo = maxBar.MaxVolumePriceInfo;
                        break;
                    case VDMode.Delta_Absolute:
                        // Picks the side with the larger magnitude; on a tie the positive-delta
                        // level wins.
                        if (Math.Abs(maxBar.MinDelta) > Math.Abs(maxBar.MaxDelta))
                        {
                            PriceInfo = maxBar.MaxNegativeDeltaPriceInfo;
                        }
                        else
                        {
                            PriceInfo = maxBar.MaxPositiveDeltaPriceInfo;
                        }
                        break;
                    case VDMode.Delta_Negative:
                        PriceInfo = maxBar.MaxNegativeDeltaPriceInfo;
                        break;
                    case VDMode.Delta_Positive:
                        PriceInfo = maxBar.MaxPositiveDeltaPriceInfo;
                        break;
                }

                sigDSpoc[_maxVolBar] = PriceInfo.Price;
                // Strength test: window total and peak must meet their minimums, and the peak must
                // reach the average at that bar times the factor unless the average is off.
                var f = totalV >= _volSumMin && _curMaxVol >= _volMin && (_volEMAPeriod == 0 || _curMaxVol >= vEMADS[_maxVolBar] * _volEMAFactor);
                // && binds tighter than ||, so a line is drawn when f holds or the filter is off,
                // and only if the width is positive.
                if (POCwidth > 0 && (f && _POCLfilter || !_POCLfilter))
                {
                    // Converts the WPF colour to the System.Drawing pen that LineTillTouch takes.
                    var p = new System.Drawing.Pen(System.Drawing.Color.FromArgb(_pColor.A, _pColor.R, _pColor.G, _pColor.B), (float) POCwidth);
                    var hl = new LineTillTouch(_maxVolBar, PriceInfo.Price, p);
                    HorizontalLinesTillTouch.Add(hl);
                }
                if (f)
                {
                    // Open above level plus zone gives a buy; e.g. level 4000, zone 2 and tick
                    // 0.25 need an open above 4000.50.
                    if (cBar.Open > PriceInfo.Price + _pocZone * TickSize) // Bullish candle & upper POC
                    {
                        sigDSup[bar] = cBar.High - _sigShift * TickSize; // Buy
                        // alert next bar open
                        if (UseAlert && bar == (CurrentBar - 1) && bar != _alertBar)
                        {
                            // Reached only with UseAlert on, bar equal to CurrentBar - 1 and no
                            // earlier alert on this bar.
                            AddAlert(AlertFile, Instrument, "IAAM Buy: " + AlertMessage, AlertBGColor, AlertForeColor);
                            _alertBar = bar;
                            if (UseAlertTelegram)
                            {
                                // A blank ID after trimming skips the Telegram post.
                                var destID = ClientIDTelegram.Trim();
                                if (destID.Length > 0)
                                    TelSendMessage(destID, $"{_indID} Buy: {Instrument} {cBar.Close} {AlertMessageTelegram}");
                            }
                        }
                    }
                    else if (cBar.Open < PriceInfo.Price - _pocZone * TickSize) // Bearish candle & lower POC
                    {
                        // Sell arrow placed above the low by the same tick shift.
                        sigDSdn[bar] = cBar.Low + _sigShift * TickSize; // Sell
                        // alert next bar open
                        if (UseAlert && bar == (CurrentBar - 1) && bar != _alertBar)
                        {
                            AddAlert(AlertFile, Instrument, "IAAM Sell: " + AlertMessage, AlertBGColor, AlertForeColor);
                            _alertBar = bar;
                            if (UseAlertTelegram)
                            {
                                var destID = ClientIDTelegram.Trim();
                                if (destID.Length > 0)
                                    TelSendMessage(destID, $"{_indID} Sell: {Instrument} {cBar.Close} {AlertMessageTelegram}");
                            }
                        }
                    }
                }

                // The window start advances whether or not a signal fired.
                _prevSigBar = bar;
            }
        }

        /// <summary>
        /// Sends text to a Telegram chat through a GET to the Bot API sendMessage method, with null
        /// chat ID or text sent as empty and both escaped. Returns the response body, or null when
        /// the request throws, since every exception is caught.
        /// </summary>
        public string TelSendMessage(string destID, string text)
        {
            var url = $"https://api.telegram.org/bot{_telToken}/sendMessage?chat_id={Uri.EscapeDataString(destID ?? string.Empty)}&text={Uri.EscapeDataString(text ?? string.Empty)}";
            var wClient = new WebClient();
            string response = null;
            try
            {
                response = wClient.DownloadString(url);
            }
            catch
            {
            }
            return response;
        }

        #region properties

        // alerts params

        [Display(Name = "Alert Sound File", GroupName = "Alert", Order = 20)]
        public string AlertFile { get; set; } = "alert1";
        [Display(Name = "Alert Message", GroupName = "Alert", Order = 30)]
        public string AlertMessage { get; set; } = "";
        [Display(Name = "Color Font", GroupName = "Alert", Order = 40)]
        public System.Windows.Media.Color AlertForeColor { get; set; } = System.Windows.Media.Color.FromArgb(255, 247, 249, 249);
        [Display(Name = "Color BackGround", GroupName = "Alert", Order = 50)]
        public System.Windows.Media.Color AlertBGColor { get; set; } = System.Windows.Media.Color.FromArgb(255, 75, 72, 72);

        [Display(Name = "Active", GroupName = "Alert", Order = 10)]
        public bool UseAlert { get; set; }

        [Display(Name = "Telegram Alert Active", GroupName = "Alert", Order = 110)]
        public bool UseAlertTelegram { get; set; }

        [Display(Name = "Telegram Alert Message", GroupName = "Alert", Order = 120)]
        public string AlertMessageTelegram { get; set; } = "";

        [Display(Name = "Telegram Client ID", GroupName = "Alert", Order = 130)]
        public string ClientIDTelegram { get; set; } = "";


        // Main parans

        [Display(GroupName = "Drawing", Name = "VD Mode", Order = 3)]
        public VDMode VD_Mode
        {
            get => _vdMode;
            // A mode change alters both DV and the level type, so the whole history is recomputed.
            set
            {
                _vdMode = value;
                RecalculateValues();
            }
        }

        [Display(GroupName = "Drawing", Name = "SignalMode", Order = 4)]
        public ProcessMode SignalMode
        {
            get => _sigMode;
            set
            {
                _sigMode = value;
                RecalculateValues();
            }
        }

        [Display(GroupName = "Drawing", Name = "Signal quality", Order = 6)]
        public decimal VolEMAFactor
        {
            get => _volEMAFactor;
            set
            {
                // Negative factors are ignored; a factor of 0 makes the average test always pass,
                // since DV is never negative.
                if (value < 0)
                {
                    return;
                }

                _volEMAFactor = value;
                RecalculateValues();
            }
        }

        [Display(GroupName = "Drawing", Name = "Best Level filter", Order = 6)]
        public bool POCLfilter
        {
            get => _POCLfilter;
            set
            {
                _POCLfilter = value;
                RecalculateValues();
            }
        }

        [Display(GroupName = "Drawing", Name = "Best Level line color", Order = 10)]
        public System.Windows.Media.Color POCcolor
        {
            get => _pColor;
            set
            {
                _pColor = value;
                RecalculateValues();
            }
        }

        /// <summary>
        /// Width 0 or below stops best-level lines but not signals.
        /// </summary>
        [Display(GroupName = "Drawing", Name = "Best Level line width", Order = 15)]
        public int POCwidth
        {
            get => _POCwidth;
            set
            {
                _POCwidth = value;
                RecalculateValues();
            }
        }

        /// <summary>
        /// Arrow offset in ticks; a change redraws all arrows.
        /// </summary>
        [Category("Drawing")]
        public int SignalArrowShift
        {
            get => _sigShift;
            set
            {
                _sigShift = value;
                RecalculateValues();
            }
        }
        #endregion
    }
}
