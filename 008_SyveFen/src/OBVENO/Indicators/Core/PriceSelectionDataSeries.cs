namespace OBVENO.Indicators
{
    /// <summary>
    /// Price ranges an indicator marks on the bars' clusters.
    /// </summary>
    public partial class PriceSelectionDataSeries : IDataSeries
    {
        private readonly System.Collections.Generic.List<System.Collections.Generic.List<PriceSelectionValue>> _values = new();
        private int _count;

        public PriceSelectionDataSeries(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public DataSeriesType Type => DataSeriesType.PriceSelection;

        public bool IsHidden { get; set; }

        public bool DrawAbovePrice { get; set; }

        public bool IgnoredByAlerts { get; set; }

        public bool Visible { get; set; } = true;

        public int Count => _count;

        decimal IDataSeries.this[int bar]
        {
            get => 0;
            set
            {
                if (_count <= bar)
                    _count = bar + 1;
            }
        }

        /// <summary>
        /// The selections of one bar; a bar not reached yet gets an empty list.
        /// </summary>
        public System.Collections.Generic.List<PriceSelectionValue> this[int bar]
        {
            get
            {
                while (_values.Count <= bar)
                    _values.Add(new System.Collections.Generic.List<PriceSelectionValue>());

                if (_count <= bar)
                    _count = bar + 1;

                return _values[bar];
            }
        }

        public void Clear()
        {
            _values.Clear();
            _count = 0;
        }
    }
}
