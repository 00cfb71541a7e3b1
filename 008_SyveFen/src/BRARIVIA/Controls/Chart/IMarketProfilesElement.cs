using System;
using System.Collections.Generic;
using BRARIVIA.Rendering.Context;
using OBVENO.Types;

namespace BRARIVIA.Controls.Chart
{
    /// <summary>
    /// One market profile drawn on the chart: the bars and prices it spans and the volume it has
    /// gathered from its candles and ticks.
    /// </summary>
    public interface IMarketProfilesElement
    {
        int FirstPos { get; }

        int SecondPos { get; set; }

        double FirstPrice { get; set; }

        double SecondPrice { get; set; }

        DateTime _firstTime { get; }

        DateTime _secondTime { get; }

        decimal PercentComplete { get; set; }

        decimal MaxVolume { get; }

        decimal CustomProportion { get; set; }

        bool UseAdditionalProportion { get; set; }

        void AddTick(List<Tick> ticks);

        void UpdateCandle();

        /// <summary>
        /// Ends the profile's bars at the candle the function gives for its first bar.
        /// </summary>
        void UpdateFinishBars(Func<int, int> nearestCandleFunc);

        /// <summary>
        /// Splits the profile's period at the point, where the point is on it.
        /// </summary>
        bool TrySplitPeriod(int x, int y);

        /// <summary>
        /// Price has touched the profile's extended line, which then ends.
        /// </summary>
        bool CheckTouchOfLine();

        void Render(RenderContext context);

        void RedrawLayout();

        void Delete();
    }
}
