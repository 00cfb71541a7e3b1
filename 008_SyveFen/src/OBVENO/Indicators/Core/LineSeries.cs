namespace OBVENO.Indicators
{
    /// <summary>
    /// A horizontal level at a fixed value on the indicator's panel.
    /// </summary>
    public partial class LineSeries
    {
        public LineSeries(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public decimal Value { get; set; }

        public LineDashStyle LineDashStyle { get; set; }

        public int Width { get; set; } = 1;

        public string Text { get; set; }

        /// <summary>
        /// The level takes part in the panel's vertical scale.
        /// </summary>
        public bool UseScale { get; set; }
    }
}
