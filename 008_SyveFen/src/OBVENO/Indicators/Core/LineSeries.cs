namespace OBVENO.Indicators
{
    /// <summary>
    /// A horizontal level at a fixed value on the indicator's panel.
    /// </summary>
    public partial class LineSeries : BaseDataSeries<decimal>
    {
        public LineSeries(string name)
        {
            Name = name;
        }

        public string Name { get; }

        private decimal _value;

        /// <summary>
        /// The level; a change redraws its panel.
        /// </summary>
        public decimal Value
        {
            get => _value;
            set
            {
                _value = value;
                RaisePanelPropertyChanged(nameof(Value));
            }
        }

        public LineDashStyle LineDashStyle { get; set; }

        public int Width { get; set; } = 1;

        public string Text { get; set; }

        /// <summary>
        /// The level takes part in the panel's vertical scale.
        /// </summary>
        public bool UseScale { get; set; }
    }
}
