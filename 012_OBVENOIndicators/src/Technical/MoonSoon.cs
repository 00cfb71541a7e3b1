/*
 * Produces buy and sell dots from a SuperTrend child indicator as trades arrive. OnNewTrade
 * compares each trade price with the larger of the SuperTrend's two series at bar CurrentBar - 1.
 * Below it, the code walks back over bars closing at or under that band for the highest close of a
 * positive-delta bar, and signals a sell once price drops FilterPips ticks under it. Above it, it
 * mirrors this with the lowest close of a negative-delta bar. Both sides need the last alerted
 * side to differ, so signals alternate, and the Risk presets set the SuperTrend period and
 * multiplier.
 */
namespace OBVENO.Indicators.Technical
{
    using OBVENO.Indicators;
    using OBVENO.Indicators.Drawing;
    using BRARIVIA.Attributes;
    using BRARIVIA.Attributes.Editors;
    using BRARIVIA.Localization;
    using System;
    using System.ComponentModel;
    using System.Drawing;

    [DisplayName("Moon Soon")]
    [Category("Trading Algorithms")]
    [FeatureId("D1AAAD93-9BFC-4490-A5F7-45579FF940EE")]
    public class MoonSoon : Indicator
    {
        /// <summary>
        /// Registered with Add in the constructor; its first two series form the band used in
        /// OnNewTrade.
        /// </summary>
        private SuperTrend _superTrend = new SuperTrend();
        /// <summary>
        /// Ticks price must move beyond the found extreme before a signal fires.
        /// </summary>
        private int _filterPips = 3;
        private Risk _risk = Risk.Medium;
        private Risk _signals;
        /// <summary>
        /// Null means no signal yet, so either side may fire first; reset at bar 0.
        /// </summary>
        private bool? _lastSignalIsBuy;
        /// <summary>
        /// Backward searches stop after these bars, so each new signal looks only at bars after the
        /// extreme used by the last one on that side.
        /// </summary>
        private int _lastSellBar;
        private int _lastBuyBar;

        /// <summary>
        /// Keeps a second alert, and the direction change, from happening on the same bar.
        /// </summary>
        private int _lastAlertbar;

        private ValueDataSeries _downSeries = new ValueDataSeries("Down") { Color = System.Windows.Media.Colors.Red, VisualType = VisualMode.Dots };
        private ValueDataSeries _upSeries = new ValueDataSeries("Up") { Color = System.Windows.Media.Colors.Green, VisualType = VisualMode.Dots };

        [Parameter]
        [DisplayName("Time to signal")]
        public int FilterPips
        {
            get => _filterPips;
            set
            {
                // Zero or negative values are ignored.
                if (value <= 0)
                {
                    return;
                }

                _filterPips = value;
                RecalculateValues();
            }
        }

        [Browsable(false)]
        [Parameter]
        [DisplayName("Volatility")]
        public int Period
        {
            get => _superTrend.Period;
            set
            {
                if (value <= 0)
                {
                    return;
                }

                _superTrend.Period = value;
                RecalculateValues();
            }
        }

        /// <summary>
        /// Preset that sets Period: Low gives 14, Medium 30 and High 60.
        /// </summary>
        public Risk Signals
        {
            get => _signals;
            set
            {
                _signals = value;
                if (_signals == Risk.Low)
                {
                    Period = 14;
                    return;
                }

                if (_signals == Risk.Medium)
                {
                    Period = 30;
                    return;
                }

                if (_signals == Risk.High)
                {
                    Period = 60;
                }
            }
        }

        /// <summary>
        /// Preset that sets Multiplier: Low gives 6, Medium 3.5 and High 1.7.
        /// </summary>
        [DisplayName("Signal Quality")]
        public Risk RiskValue
        {
            get => _risk;
            set
            {
                _risk = value;
                if (_risk == Risk.Low)
                {
                    Multiplier = 6m;
                    return;
                }

                if (_risk == Risk.Medium)
                {
                    Multiplier = 3.5m;
                    return;
                }

                if (_risk == Risk.High)
                {
                    Multiplier = 1.7m;
                }
            }
        }

        [Browsable(false)]
        [DisplayName("Filter")]
        public decimal Multiplier
        {
            get => _superTrend.Multiplier;
            set
            {
                _superTrend.Multiplier = value;
                RecalculateValues();
            }
        }

        /// <summary>
        /// The self-assignments reapply the presets. _risk starts at Medium, so Multiplier stays
        /// 3.5. _signals starts at its default Low, so Period is set to 14 again. FilterPips ends
        /// at 10.
        /// </summary>
        public MoonSoon()
            : base(true)
        {
            Period = 14;
            FilterPips = 10;
            Multiplier = 3.5m;
            RiskValue = RiskValue;
            Signals = Signals;

            // Makes the SuperTrend read the same source as this indicator.
            _superTrend.SourceDataSeries = SourceDataSeries;

            ((ValueDataSeries)DataSeries[0]).VisualType = VisualMode.Hide;
            DataSeries.Add(_upSeries);
            DataSeries.Add(_downSeries);


            BuyAlertFile = "alert1";
            SellAlertFile = "alert2";

            Add(_superTrend);
        }

        public string BuyAlertFile { get; set; }
        public string SellAlertFile { get; set; }

        /// <summary>
        /// Only clears the direction on a full recalculation; signals come from live trades.
        /// </summary>
        protected override void OnCalculate(int bar, decimal value)
        {
            if (bar == 0)
            {
                _lastSignalIsBuy = null;
            }
        }

        protected override void OnNewTrade(MarketDataArg arg)
        {

            var high = Math.Max(_superTrend.DataSeries[0][CurrentBar - 1], _superTrend.DataSeries[1][CurrentBar - 1]);

            if (arg.Price < high)
            {
                decimal lastValue = 0;
                int lastIndex = 0;
                // Stops at the first bar closing above the band, so only the latest run below it
                // is searched.
                for (var i = CurrentBar - 1; i > _lastSellBar; i--)
                {
                    var currentHigh = Math.Max(_superTrend.DataSeries[0][i], _superTrend.DataSeries[1][i]);
                    var candle = GetCandle(i);

                    if (candle.Close > currentHigh)
                    {
                        break;
                    }

                    // Keeps the highest close among buying-delta bars in that run.
                    if (candle.Delta > 0 && candle.Close > lastValue)
                    {
                        lastValue = candle.Close;
                        lastIndex = i;
                    }
                }
                // E.g. an extreme of 100.00, FilterPips 10 and tick 0.25 fire once a trade prints
                // below 97.50.
                if (_lastSignalIsBuy != false && arg.Price < lastValue - FilterPips * TickSize)
                {
                    _lastSellBar = lastIndex;
                    // The dot is drawn on the last bar at the trigger level.
                    _downSeries[CurrentBar - 1] = lastValue - FilterPips * TickSize;
                    if (_lastAlertbar != CurrentBar - 1)
                    {
                        _lastSignalIsBuy = false;
                        AddAlert(SellAlertFile, Instrument, "Sell signal", System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Red);
                        _lastAlertbar = CurrentBar - 1;
                    }
                }
            }

            if (arg.Price > high)
            {
                decimal lastValue;
                lastValue = 0;
                var lastIndex = 0;

                for (var i = CurrentBar - 1; i > _lastBuyBar; i--)
                {
                    var currentHigh = Math.Max(_superTrend.DataSeries[0][i], _superTrend.DataSeries[1][i]);
                    var candle = GetCandle(i);

                    if (candle.Close < currentHigh)
                    {
                        break;
                    }

                    if (candle.Delta < 0)
                    {
                        // A lastValue of 0 means no candidate yet, so the first negative-delta bar
                        // is taken.
                        if (candle.Close < lastValue || lastValue == 0)
                        {
                            lastValue = candle.Close;
                            lastIndex = i;
                        }
                    }
                }

                // Mirrors the sell test: with a low close of 100.00 the trade must exceed 102.50.
                if (_lastSignalIsBuy != true && lastValue != 0 && arg.Price > lastValue + FilterPips * TickSize)
                {
                    _lastBuyBar = lastIndex;
                    _upSeries[CurrentBar - 1] = lastValue + FilterPips * TickSize;
                    if (_lastAlertbar != CurrentBar - 1)
                    {
                        _lastSignalIsBuy = true;
                        AddAlert(BuyAlertFile, Instrument, "Buy signal", System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Gray);
                        _lastAlertbar = CurrentBar - 1;
                    }
                }
            }
            
            base.OnNewTrade(arg);
        }

        public override string ToString()
        {
            return "Moon Soon";
        }

        public enum Risk
        {
            Low,
            Medium,

            High,
        }
    }
}
