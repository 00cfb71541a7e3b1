using System.Drawing;

namespace OBVENO.Indicators
{
    /// <summary>
    /// What an indicator asks the chart to draw again; a forced redraw draws even what looks unchanged.
    /// </summary>
    public class RedrawArg
    {
        public RedrawArg(Rectangle region)
        {
            Region = region;
        }

        public Rectangle Region { get; }

        public bool ForceRedraw { get; set; }
    }
}
