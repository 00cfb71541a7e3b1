using System.Collections.Generic;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A band by bar index: an upper and a lower edge, the space between them filled.
    /// Reading a bar never written gives an empty range held from then on, so its edges can be set.
    /// </summary>
    public partial class RangeDataSeries : IDataSeries
    {
        private readonly List<RangeValue> _values = new List<RangeValue>();

        public RangeDataSeries(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public bool IsHidden { get; set; }

        public bool DrawAbovePrice { get; set; }

        public DataSeriesType Type => DataSeriesType.Range;

        public bool IgnoredByAlerts { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// The band takes part in the panel's vertical scale.
        /// </summary>
        public bool ScaleIt { get; set; } = true;

        public int Count => _values.Count;

        public RangeValue this[int bar]
        {
            get
            {
                while (_values.Count <= bar)
                    _values.Add(new RangeValue());
                return _values[bar];
            }
        }

        /// <summary>
        /// As a plain value series, the band reads and writes its upper edge.
        /// </summary>
        decimal IDataSeries.this[int bar]
        {
            get => bar >= 0 && bar < _values.Count ? _values[bar].Upper : 0;
            set => this[bar].Upper = value;
        }

        public void Clear() => _values.Clear();
    }
}
