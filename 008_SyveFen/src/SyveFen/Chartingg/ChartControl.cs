namespace SyveFen.Chartingg
{
    public partial class ChartControl
    {
        /// <summary>
        /// What changed on the chart, for it to draw again.
        /// </summary>
        public enum ChartChangedArgs
        {
            ChartCoordinatesChanged,
        }
    }
}
