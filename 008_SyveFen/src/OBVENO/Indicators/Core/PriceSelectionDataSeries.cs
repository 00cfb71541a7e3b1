namespace OBVENO.Indicators
{
    /// <summary>
    /// Price ranges an indicator marks on the bars' clusters.
    /// </summary>
    public partial class PriceSelectionDataSeries : IDataSeries
    {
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

        public void Clear() => _count = 0;
    }
}
