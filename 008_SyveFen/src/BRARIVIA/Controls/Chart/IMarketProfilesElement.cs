using System;
using System.Collections.Generic;
using OBVENO.Types;

namespace BRARIVIA.Controls.Chart
{
    /// <summary>
    /// MarketProfiles interface.
    /// Allows interaction with market profiles from strategy.
    /// </summary>
    public interface IMarketProfilesElement : IExternalChartElement
    {
        /// <summary>
        ///     Add's tick to profile.
        /// </summary>
        /// <param name="list">List of ticks</param>
        void AddTick(List<Tick> list);

        /// <summary>
        /// Deletes the profile.
        /// </summary>
        void Delete();

        /// <summary>
        /// Requests profile update.
        /// </summary>
        void UpdateCandle();

        /// <summary>
        /// Gets the maximum volume of profile
        /// </summary>
        decimal MaxVolume { get; }

        /// <summary>
        /// Proportion of highest volume for profile of building
        /// </summary>
        decimal CustomProportion { get; set; }
        /// <summary>
        /// Is true when DateTime Now is near of one of lines.
        /// </summary>
        bool CheckTouchOfLine();

        /// <summary>
        ///     Update finish bars.
        /// </summary>
        /// <param name="searchBarFunc"></param>
        void UpdateFinishBars(Func<int, int> searchBarFunc);

        /// <summary>
        /// Rebuilds the drawn layout without adding ticks.
        /// </summary>
        void RedrawLayout();

        /// <summary>
        /// Create new profile
        /// </summary>
        /// <param name="x">X position where user clicked</param>
        /// <param name="y">Y position where user clicked</param>
        bool TrySplitPeriod(int x, int y);
    }
}
