/*
 * Base for chart indicators. The constructor captures the chart, its instrument and its candle
 * creator. Init replays CalculateBar over every existing candle with Historical set, then
 * subscribes to new and changed candle events, and both handlers recalculate only the last bar.
 * Delete marks the instance deleted and unsubscribes. Subclasses supply the calculation, drawing
 * and input handling; the base versions do nothing.
 */
using System;
using System.Collections.Generic;
using SyveFen.Indicators.IndicatorsParameters;
using BRARIVIA.Attributes;
using OBVENO.Indicators.Drawing;
using System.Windows.Input;
using SyveFen.Indicators.other;
using SyveFen.Chartingg;
using OBVENO.Types;
using Utils.Common.Logging;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using OBVENO.Indicators;

#nullable enable

namespace SyveFen.Indicators
{
    public partial class Indicator
    {
        private readonly IObvenoCandleCreator _cc;
        protected readonly CandlesStore Candles;
        protected IChartCore Chart;
        protected IInstrument Instrument;
        public IndicatorSettings Settings;
        public bool Historical;
        public Dictionary<string, DrawingText> Labels = new Dictionary<string, DrawingText>();
        public List<MaxMin> MaxMinValues = new List<MaxMin>();
        public string Name = string.Empty;
        public string State = string.Empty;
        public bool OnTopOfPrice = true;
        public bool UseScale = false;
        public bool IsDeleted = false;


        /// <summary>
        /// Both arguments must be non-null. Candles keeps the store reference the creator exposes
        /// at construction.
        /// </summary>
        public Indicator(IChartCore chart, string name)
        {
            if (chart == null)
            {
                throw new ArgumentNullException(nameof(chart));
            }
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            Name = name;
            Chart = chart;
            Instrument = chart.Instrument;
            _cc = chart.CandleCreator;
            Candles = _cc.OBVENOCandles;
        }

        /// <summary>
        /// Grows MaxMinValues with fresh entries until index i exists: with 2 entries and i = 4,
        /// three are added. A negative i throws inside, is logged, and gets a new MaxMin that is
        /// not stored in the list.
        /// </summary>
        public MaxMin GetMaxMin(int i)
        {
            try
            {
                while (i > MaxMinValues.Count - 1)
                {
                    MaxMinValues.Add(new MaxMin());
                }
                return MaxMinValues[i];

            }
            catch (Exception exception)
            {
                LoggerHelper.LogDebug(this, exception.Message);
            }

            return new MaxMin();
        }
        /// <summary>
        /// Call once per instance; each call adds another pair of subscriptions, so every candle
        /// event would recalculate that many times.
        /// </summary>
        public void Init()
        {
            // Historical stays true only during this backfill, which lets CalculateBar tell
            // replayed bars from live ones.
            this.Historical = true;
            for (int i = 0; i < _cc.OBVENOCandles.Count; i++)
            {
                // A failing bar is logged and skipped so the remaining bars are still calculated.
                try { CalculateBar(i); } catch (Exception ex) { LoggerHelper.LogError(this, ex.Message); }
            }
            this.Historical = false;
            // Handlers are attached only after the backfill loop.
            _cc.OnNewOBVENOCandle += OnNewObvenoCandle;
            _cc.OnOBVENOCandleChanged += OnObvenoCandleChanged;

        
        }       

        public virtual void Apply()
        {
                       
        }
               
       
        public virtual void OnNewObvenoCandle(Candle newCandle)
        {
            try
            {
                // The candle argument is unused; the last index is always recalculated.
                CalculateBar(_cc.OBVENOCandles.Count - 1);
            }
            catch (Exception exception)
            {
                LoggerHelper.LogDebug(this, exception.Message);
            }
        }

        /// <summary>
        /// Private and non-virtual, unlike the handler for new candles, so subclasses cannot
        /// override it.
        /// </summary>
        void OnObvenoCandleChanged(Candle candle)
        {
            try
            {
                CalculateBar(_cc.OBVENOCandles.Count - 1);
            }
            catch (Exception exception)
            {
                LoggerHelper.LogDebug(this, exception.Message);
            }
        }

        public virtual void CalculateBar(int i)
        {
            
        }       

        
        /// <summary>
        /// Overrides that skip the base call leave both handlers attached to the candle creator.
        /// </summary>
        public virtual void Delete()
        {
            try
            {
                this.IsDeleted = true;
                _cc.OnNewOBVENOCandle -= this.OnNewObvenoCandle;
                _cc.OnOBVENOCandleChanged -= this.OnObvenoCandleChanged;
            }
            catch (Exception exception)
            {
                LoggerHelper.LogDebug(this, exception.Message);
            }

        }

        public virtual void Draw(RenderContext g, IPanel panel, ChartCoordinates coordinates, ChartParameters parameters, DrawingLayouts layout)
        {
            
        }
        /// <summary>
        /// The base implementation always returns false; only overrides return anything else.
        /// </summary>
        public virtual bool ProcessMouseMove(RenderControlMouseEventArgs e)
        {
            bool result = false;
            
            return result;
        }

        public virtual bool ProcessKeyDown(KeyEventArgs e)
        {
            bool result = false;
            
            return result;
        }
      
    }
}
