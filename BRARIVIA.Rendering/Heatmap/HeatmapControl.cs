using System;
using System.Collections.Concurrent;
using System.Drawing;

namespace BRARIVIA.Rendering.Heatmap
{
    /// <summary>
    /// What a heatmap shows and how: an indicator fills it with order-book bars and sets its view;
    /// the render surface takes the queued bars from it when it draws, and writes back the volume
    /// range it saw.
    /// </summary>
    public class HeatmapControl : IDisposable
    {
        public HeatmapControl(decimal priceStep)
        {
            if (priceStep <= 0)
                throw new ArgumentOutOfRangeException(nameof(priceStep));
            PriceStep = priceStep;
        }

        public decimal PriceStep { get; }

        /// <summary>
        /// Bars and levels waiting for the renderer: a whole bar has no current level; a single
        /// level update has no levels.
        /// </summary>
        public ConcurrentQueue<(int bar, HeatmapLevel[] levels, HeatmapLevel? currentLevel, HeatmapMergeMode mergeMode)> HeatmapLevelsQueue { get; } = new();

        /// <summary>
        /// Where on the chart the heatmap is drawn.
        /// </summary>
        public Rectangle Region { get; set; }

        public HeatmapTypes HeatmapTypes { get; set; }

        public decimal High { get; set; }

        public decimal Low { get; set; }

        public int StartBar { get; set; }

        public int EndBar { get; set; }

        public float Contrast { get; set; }

        public float UpperCutOff { get; set; }

        public TimeSpan AnimationTime { get; set; }

        public float? FixedMaxVolume { get; set; }

        public bool SplitMode { get; set; }

        public float? VerticalBlurValue { get; set; }

        public bool UsePowerScale { get; set; }

        public float PowBase { get; set; }

        /// <summary>
        /// Bars before this one are to be dropped at the next draw; cleared once done.
        /// </summary>
        public int? RemoveBarsUntil { get; set; }

        public float MinVisibleVolume { get; set; }

        public float MaxVisibleVolume { get; set; }

        public void AddBar(int bar, HeatmapLevel[] levels, HeatmapMergeMode mergeMode = HeatmapMergeMode.None)
        {
            ArgumentNullException.ThrowIfNull(levels);
            HeatmapLevelsQueue.Enqueue((bar, levels, null, mergeMode));
        }

        public void RemoveAllBarsUntil(int bar)
        {
            RemoveBarsUntil = bar;
        }

        public void Dispose()
        {
            HeatmapLevelsQueue.Clear();
        }
    }
}
