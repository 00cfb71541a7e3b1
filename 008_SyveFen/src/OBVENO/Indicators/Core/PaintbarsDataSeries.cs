using System.Collections.Generic;

namespace OBVENO.Indicators
{
    /// <summary>
    /// Colours for the price bars by bar index; a bar never written keeps the chart's own colour.
    /// </summary>
    public partial class PaintbarsDataSeries : IDataSeries
    {
        private readonly List<System.Drawing.Color?> _values = new List<System.Drawing.Color?>();

        public PaintbarsDataSeries(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public DataSeriesType Type => DataSeriesType.Paintbars;

        public bool IsHidden { get; set; }

        public bool DrawAbovePrice { get; set; }

        public bool IgnoredByAlerts { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// The chart's own bars are not drawn, only the painted ones.
        /// </summary>
        public bool HideChart { get; set; }

        public int Count => _values.Count;

        public System.Drawing.Color? this[int bar]
        {
            get => bar >= 0 && bar < _values.Count ? _values[bar] : null;
            set
            {
                while (_values.Count <= bar)
                    _values.Add(null);
                _values[bar] = value;
            }
        }

        /// <summary>
        /// As a plain value series, a painted bar reads 1 and another 0.
        /// </summary>
        decimal IDataSeries.this[int bar]
        {
            get => this[bar].HasValue ? 1 : 0;
            set { }
        }

        public void Clear() => _values.Clear();
    }
}
