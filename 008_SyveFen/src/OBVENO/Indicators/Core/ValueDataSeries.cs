using System.Collections.Generic;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A series of decimal values by bar index. Bars never written read as 0.
    /// </summary>
    public partial class ValueDataSeries : IDataSeries
    {
        private readonly List<decimal> _values = new List<decimal>();

        public ValueDataSeries(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public VisualMode VisualType { get; set; }

        public int Width { get; set; } = 1;

        public LineDashStyle LineDashStyle { get; set; }

        /// <summary>
        /// Bars whose value is 0 are drawn too.
        /// </summary>
        public bool ShowZeroValue { get; set; }

        public int Count => _values.Count;

        public decimal this[int bar]
        {
            get => bar >= 0 && bar < _values.Count ? _values[bar] : 0;
            set
            {
                while (_values.Count <= bar)
                    _values.Add(0);
                _values[bar] = value;
            }
        }

        public void Clear() => _values.Clear();
    }
}
