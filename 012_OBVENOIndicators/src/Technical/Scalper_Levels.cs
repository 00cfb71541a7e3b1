/*
 * Draws horizontal levels at the price of cumulative trades whose ask or bid size meets a
 * threshold. OnCumulativeTrade first requires the trade volume to reach _volMin. It then tests ask
 * size, bid size or either against _filterMin, depending on SignalMode. On success it adds a zone
 * line TickZone ticks from the trade price and a fixed-length filter line at that price, each
 * lasting until touched. The threshold comes from the InstrumentMode preset or from BidAskMin,
 * whichever was set last. The TickZone, BidAskMin and drawing setters recalculate only while
 * Recalculate is on.
 */
namespace OBVENO.Indicators.Technical
{
    using OBVENO.Indicators;
    using OBVENO.Indicators.Drawing;
    using BRARIVIA.Attributes;
    using BRARIVIA.Attributes.Editors;
    using BRARIVIA.Localization;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Drawing;

    [DisplayName("Scalper Levels")]
    [Category("Trading Algorithms")]
    [FeatureId("D1AAAD93-9BFC-4490-A5F7-45579FF93111")]
    public class Scalper_Levels : Indicator
    {
        const string _ver = "v190226";
        private readonly ValueDataSeries vEMADS;

        /// <summary>
        /// Each value's remainder modulo 10000 becomes the size threshold: GC_lite 10090 gives 90,
        /// FDAX_hard 120030 gives 30 and _not_set_ gives 0.
        /// </summary>
        public enum InstrMode {
            _not_set_ = 0,
            GC_lite = 10090,
            GC_hard = 20120,
            NQ_lite = 30050,
            NQ_hard = 40080,
            CL_lite = 50240,
            CL_hard = 60270,
            NG_lite = 70080,
            NG_hard = 80095,
            DX_lite = 90110,
            DX_hard = 100130,
            FDAX_lite = 110025,
            FDAX_hard = 120030,
            YM_lite = 130030,
            YM_hard = 140040,
            _6E_lite = 150090,
            _6E_hard = 160100,
            _6B_lite = 170090,
            _6B_hard = 180100,
            _6J_lite = 190100,
            _6J_hard = 200120
        };
        InstrMode _iMode = InstrMode._not_set_;
        /// <summary>
        /// Long tests ask size and draws the zone above the price; Short tests bid size and draws
        /// below; Both_Long_Short passes on either side.
        /// </summary>
        public enum ProcessMode { Long, Short, Both_Long_Short };
        ProcessMode _sigMode = ProcessMode.Long;

        System.Windows.Media.Color _zcolor = System.Windows.Media.Colors.Blue;
        System.Windows.Media.Color _fcolor = System.Windows.Media.Colors.Red;

        readonly ValueDataSeries sigDSpoc;

        /// <summary>
        /// _recalculate gates recalculation in most setters; _newnumbs chooses the new rather than
        /// the previous quote sizes for the test.
        /// </summary>
        bool _recalculate, _newnumbs = true;
        int _zwidth = 1;
        int _fwidth = 2;
        /// <summary>
        /// Length passed to the filter line; the setter keeps it at 10 or more.
        /// </summary>
        int _flen = 100;
        /// <summary>
        /// Offset in ticks between the trade price and the zone line.
        /// </summary>
        int _tzone = 5;
        /// <summary>
        /// _volMin is the trade-volume floor, _filterMin the active size threshold, and the rest
        /// are the ask and bid sizes after and before the trade.
        /// </summary>
        decimal _volMin, _bidaskMin, _filterMin, _newAV, _preAV, _newBV, _preBV;

        /// <summary>
        /// Shows the base series only as a value on the price axis.
        /// </summary>
        public Scalper_Levels()
            : base(true)
        {
            ((ValueDataSeries)DataSeries[0]).VisualType = VisualMode.OnlyValueOnAxis;

            sigDSpoc = new ValueDataSeries("Level")
            {
                VisualType = VisualMode.Hash,
                Color = System.Windows.Media.Colors.Blue,
                Width = 3
            };
            vEMADS = new ValueDataSeries("vEMA") { VisualType = VisualMode.OnlyValueOnAxis };
        }

        protected override void OnDispose()
        {
            base.OnDispose();
        }

        [Display(Name = "Instrument Mode", Order = 3)]
        public InstrMode InstrumentMode
        {
            get => _iMode;
            set
            {
                _iMode = value;
                // Also clears _bidaskMin, so the preset replaces any threshold entered earlier.
                _filterMin = (decimal)((int) _iMode % 10000);
                _bidaskMin = 0;
                RecalculateValues();
            }
        }

        [Display(Name = "Signal Mode", Order = 4)]
        public ProcessMode SignalMode
        {
            get => _sigMode;
            set
            {
                _sigMode = value;
                RecalculateValues();
            }
        }

        [Display(Order = 10)]
        public int TickZone
        {
            get => _tzone;
            set
            {
                // Values below 1 are ignored so the zone never sits at the trade price.
                if (value < 1)
                {
                    return;
                }

                _tzone = value;
                if (_recalculate)
                {
                    RecalculateValues();
                }
            }
        }

        [Display(Name = "Signal Quality", Order = 20)]
        public decimal BidAskMin
        {
            get => _bidaskMin;
            set
            {
                if (value < 0)
                {
                    return;
                }

                // A manual value overrides the preset; e.g. 50 makes 50 the threshold whatever
                // InstrumentMode says.
                _filterMin = _bidaskMin = value;
                if (_recalculate)
                {
                    RecalculateValues();
                }
            }
        }

        [Display(Name = "Tzone line color", GroupName = "Drawing", Order = 10)]
        public System.Windows.Media.Color ZoneColor
        {
            get => _zcolor;
            set
            {
                _zcolor = value;
                if (_recalculate)
                {
                    RecalculateValues();
                }
            }
        }

        [Display(Name = "Tzone line width", GroupName = "Drawing", Order = 15)]
        public int ZoneWidth
        {
            get => _zwidth;
            set
            {
                // Width 0 is allowed and turns zone lines off.
                if (value < 0)
                {
                    return;
                }

                _zwidth = value;
                if (_recalculate)
                {
                    RecalculateValues();
                }
            }
        }

        [Display(Name = "Filter line color", GroupName = "Drawing", Order = 20)]
        public System.Windows.Media.Color Fcolor
        {
            get => _fcolor;
            set
            {
                _fcolor = value;
                if (_recalculate)
                {
                    RecalculateValues();
                }
            }
        }

        [Display(Name = "Filter line width", GroupName = "Drawing", Order = 25)]
        public int Fwidth
        {
            get => _fwidth;
            set
            {
                if (value < 0)
                {
                    return;
                }

                _fwidth = value;
                if (_recalculate)
                {
                    RecalculateValues();
                }
            }
        }

        [Display(Name = "Filter line length", GroupName = "Drawing", Order = 26)]
        public int Flen
        {
            get => _flen;
            set
            {
                // Values under 10 are ignored.
                if (value < 10)
                {
                    return;
                }

                _flen = value;
                if (_recalculate)
                {
                    RecalculateValues();
                }
            }
        }

        [Display(Name = "Recalculate Chart", GroupName = "Drawing", Order = 30)]
        public bool Recalculate
        {
            get => _recalculate;
            set
            {
                // Setting true recomputes at once; while false, changes to gated settings apply
                // only to later trades.
                _recalculate = value;
                if (_recalculate)
                {
                    RecalculateValues();
                }
            }
        }

        protected override void OnCalculate(int bar, decimal value)
        {
            if (bar != (CurrentBar - 1)) return;
            var cBar = GetCandle(bar);
        }
        // Cluster mode
        protected override void OnCumulativeTrade(CumulativeTrade arg)
        {
            // Snapshots the quote sizes after and before this cumulative trade for the side tests.
            _newAV = arg.NewAsk.Volume; _preAV = arg.PreviousAsk.Volume;
            _newBV = arg.NewBid.Volume; _preBV = arg.PreviousBid.Volume;
            // show signals
            var sigDBool = arg.Volume >= _volMin;
            // Trades below the volume floor are dropped before any side test.
            if (!sigDBool) return; // market speed volume filter
            switch (_sigMode)
            {
                // E.g. a new ask size of 95 passes a threshold of 90.
                case ProcessMode.Long: sigDBool = ((_newnumbs ? _newAV : _preAV) >= _filterMin); break;
                case ProcessMode.Short: sigDBool = ((_newnumbs ? _newBV : _preBV) >= _filterMin); break;
                case ProcessMode.Both_Long_Short:
                    sigDBool =
                        ((_newnumbs ? _newAV : _preAV) >= _filterMin) ||
                    (((_newnumbs ? _newBV : _preBV)) >= _filterMin);
                    break;
            }

            // draw lines
            if (_zwidth > 0 & sigDBool)
            {
                // In Both_Long_Short mode both zone lines are drawn even when only one side
                // passed.
                var p1 = new Pen(Color.FromArgb(_zcolor.A, _zcolor.R, _zcolor.G, _zcolor.B), _zwidth);
                if (_sigMode != ProcessMode.Short)
                {
                    // E.g. Lastprice 2000.0, TickZone 5 and tick 0.1 put the upper zone at 2000.5
                    // and the lower at 1999.5.
                    var hl1 = new LineTillTouch(CurrentBar - 1, arg.Lastprice + _tzone * TickSize, p1);
                    HorizontalLinesTillTouch.Add(hl1);
                }

                if (_sigMode != ProcessMode.Long)
                {
                    var hl1 = new LineTillTouch(CurrentBar - 1, arg.Lastprice - _tzone * TickSize, p1);
                    HorizontalLinesTillTouch.Add(hl1);
                }
            }

            if (_fwidth > 0 & sigDBool)
            {
                var p1 = new Pen(Color.FromArgb(_fcolor.A, _fcolor.R, _fcolor.G, _fcolor.B), _fwidth);
                // The filter line starts at bar CurrentBar - 1 at the trade price and is limited
                // to _flen.
                var hl2 = new LineTillTouch(CurrentBar - 1, arg.Lastprice, p1, _flen);
                HorizontalLinesTillTouch.Add(hl2);
            }
        }
    }
}
