/*
 * Plots total open interest from weekly COT reports as a step line in its own panel. On bar 0,
 * OnCalculate checks the exchange, trims the contract suffix off the instrument name and asks the
 * Loader for report history over the chart's span. The Loader's OnHistoryLoaded event then runs
 * TickerHistoryLoadedAsync, which fills the bars on a worker thread through TickerHistoryLoaded.
 * After that, only the newest bar is handled: a new session requests the last week of reports
 * again, and any other bar repeats the previous value. _lastBar, _ticker and _endDateTime carry
 * state between these calls.
 */
namespace OBVENO.Indicators.Other
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;

    using OBVENO.Indicators.Drawing;
    using BRARIVIA.Attributes;
    using BRARIVIA.Attributes.Editors;
    using BRARIVIA.Localization;
    using Utils.Common.Logging;

    [DisplayName("COT Open Interest")]
    [Category("Commitments of Traders (COT)")]
    [HelpLink("https://help.example/knowledge-bases/2/articles/46051-cot-open-interest")]
    public class CotOi : Indicator
    {
        #region Fields

        /// <summary>
        /// Source of report history; HistoryData is read each time OnHistoryLoaded fires.
        /// </summary>
        private readonly Loader _loader = new();
        private bool _isCorrectExchange;
        private string _endTime = "";
        /// <summary>
        /// Index of the last bar already handled. It is set to -1 on reset, and it keeps repeated
        /// calls for the same bar from requesting history again.
        /// </summary>
        private int _lastBar;
        /// <summary>
        /// Date of the newest report drawn; when ContinueValues is off, bars dated after it are
        /// zeroed.
        /// </summary>
        private DateTime _endDateTime;
        private string _ticker;

        #endregion

        #region Properties

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LastReportTime), Order = int.MaxValue)]
        public string EndTime
        {
            get => _endTime;
            private set
            {
                _endTime = value;
                RaisePropertyChanged(nameof(EndTime));
            }
        }

        private bool _continueValues = true;
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ContinueValues), Order = 120)]
        [PostValueMode(PostValueModes.AfterDelay,  DelayMilliseconds = 1000)]
        public bool ContinueValues
        {
            get => _continueValues;
            set
            {
                _continueValues = value;
                RecalculateValues();
            }
        }

        private ValueDataSeries _renderSeries = new("Open Interest")
        {
            Color = DefaultColors.Orange.Convert()
        };
        #endregion

        #region Constructors

        public CotOi()
            : base(true)
        {
            Panel = IndicatorDataProvider.NewPanel;
            _loader.OnHistoryLoaded += TickerHistoryLoadedAsync;
            DataSeries[0] = _renderSeries;
        }

        #endregion

        #region Protected methods

        protected override void OnCalculate(int bar, decimal value)
        {
            if (CurrentBar <= 0)
            {
                // With no bars there is nothing to map reports onto, so calculation from bar 0 is
                // retried after 500 ms, and again on each retry while the chart stays empty.
                Task.Delay(500).ContinueWith(_ => Calculate(0, 0));
                return;
            }

            if (bar == 0)
            {
                _lastBar = -1;
                _renderSeries.SetPointOfEndLine(1);
                if (InstrumentInfo != null)
                {
                    _isCorrectExchange = CotIndicator.CheckExchange(InstrumentInfo);

                    if (!_isCorrectExchange)
                    {
                        AddText("NotSupported", "Current instrument is not supported!", true, CurrentBar - 1,
                            GetCandle(CurrentBar - 1).High, Color.Black, Color.White, 10, DrawingText.TextAlign.Center);
                        return;
                    }
                }

                DataSeries.ForEach(x => x.Clear());

                if (InstrumentInfo == null)
                {
                    _isCorrectExchange = false;
                    return;
                }

                _ticker = InstrumentInfo.Instrument;
                // A name ending in one letter and one digit loses those two characters, so XYZH5
                // becomes XYZ; any other name is used unchanged.
                _ticker = System.Text.RegularExpressions.Regex.IsMatch(_ticker, "[A-Za-z]{1}\\d{1}$") ? _ticker.Substring(0, _ticker.Length - 2) : _ticker;
                _loader.LoadHistoryAsync(_ticker, GetCandle(0).Time, GetCandle(CurrentBar - 1).LastTime);
                // If HistoryData is still empty after the request over the chart's span, history
                // is requested from DateTime.MinValue up to the last candle.
                if (!_loader.HistoryData.Any())
                {
                    _loader.LoadHistoryAsync(_ticker, DateTime.MinValue, GetCandle(CurrentBar - 1).LastTime);
                }

                _lastBar = CurrentBar - 1;
            }

            if (!_isCorrectExchange)
                return;

            // After the initial load, only the newest bar is handled, and only once; earlier bars
            // keep what TickerHistoryLoaded wrote.
            if (bar != CurrentBar - 1 || bar == _lastBar)
                return;

            _lastBar = bar;

            if(IsNewSession(bar))
            {
                var currentCandle = GetCandle(bar);
                // A new session may bring a new report, so the last seven days are requested; the
                // loaded event then redraws the bars.
                _loader.LoadHistoryAsync(_ticker, currentCandle.Time.Date.AddDays(-7), currentCandle.LastTime);
            }
            else
            {
                // Between reports the value is carried forward from the previous bar.
                this[bar] = this[bar - 1];
            }
        }

        private async void TickerHistoryLoadedAsync()
        {
            // Bar mapping runs on a worker thread. An empty result means nothing was drawn or the
            // mapping failed, and nothing more is changed.
            var endTime = await Task.Run(TickerHistoryLoaded);

            if(endTime == "")
                return;

            if (!ContinueValues)
            {
                // Walking back from the newest bar, each bar dated after the last report is zeroed
                // and the line end is moved before it, so the line stops at the last report
                // instead of running flat to the right edge.
                for (var i = CurrentBar - 1; i >= 0; i--)
                {
                    if(GetCandle(i).Time.Date <= _endDateTime)
                        break;

                    _renderSeries.SetPointOfEndLine(i - 1);
                    this[i] = 0;
                }
            }

            // Setting EndTime raises PropertyChanged, so it is done on the GUI thread.
            DoActionInGuiThread(() => EndTime = endTime);
        }

        private string TickerHistoryLoaded()
        {
            try
            {
                var lastDate = "";

                // Reports are consumed oldest first; each report's successor is peeked to find
                // where its bars end.
                var reportHistory = new Queue<CmeFuturesView>(_loader.HistoryData.OrderBy(x => x.ReportDate));

                if (reportHistory.Any())
                {
                    var firstReportDate = reportHistory.Peek().ReportDate;

                    for (var i = 0; i < CurrentBar; i++)
                    {
                        if (GetCandle(i).Time.Date >= firstReportDate)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    var report = _loader.HistoryData.OrderByDescending(x => x.ReportDate).FirstOrDefault();

                    if (report != null)
                    {
                        for (var i = 0; i <= CurrentBar - 1; i++)
                        {
                            this[i] = decimal.Round(report.OiTotal, 2); 
                            RaiseBarValueChanged(i);
                        }
                        lastDate = report.ReportDate.ToString("D");
                    }
                }

                while (reportHistory.Any())
                {
                    var report = reportHistory.Dequeue();
                    // reportStart becomes the first bar dated on or after the report, or the last
                    // bar if there is none.
                    var reportStart = 0;

                    for (var i = 0; i < CurrentBar; i++)
                    {
                        var candle = GetCandle(i);
                        reportStart = i;
                        if (candle.Time.Date >= report.ReportDate)
                            break;
                    }

                    // Example: with daily bars and reports on the 1st and the 8th, the first
                    // report fills the 1st through the 8th, then the second overwrites the 8th
                    // onward. The newest report always runs to the last bar.
                    var reportEnd = CurrentBar - 1;

					if (reportHistory.Any())
                    {
                        var futuraReport = reportHistory.Peek();
						for (var i = reportStart; i < CurrentBar; i++)
						{
							var candle = GetCandle(i);
							if (candle.Time.Date >= futuraReport.ReportDate)
							{
								reportEnd = i;
								break;
							}
						}
					}

					for (var i = reportStart; i <= reportEnd; i++)
					{
                        this[i] = decimal.Round(report.OiTotal, 2);
						RaiseBarValueChanged(i);
					}
					lastDate = report.ReportDate.ToString("D");

					_endDateTime = report.ReportDate;
                }

                RedrawChart();
                return lastDate;
            }
            catch (Exception e)
            {
                // Failures during disposal return empty without logging.
                if (IsDisposed)
                    return "";

                this.LogError("TickerHistoryLoaded error", e);
            }
            return "";
        }

        #endregion
    }
}
