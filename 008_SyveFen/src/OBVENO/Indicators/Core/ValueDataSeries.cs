using System.Collections.Generic;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A series of decimal values by bar index. Bars never written read as 0.
    /// </summary>
    public class ValueDataSeries : IDataSeries
    {
        private readonly List<decimal> _values = new List<decimal>();

        // Kept as a System.Drawing colour so the series loads where WPF types are not at hand.
        private System.Drawing.Color _color = System.Drawing.Color.Blue;

        public ValueDataSeries(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public VisualMode VisualType { get; set; }

        public System.Windows.Media.Color Color
        {
            get => System.Windows.Media.Color.FromArgb(_color.A, _color.R, _color.G, _color.B);
            set => _color = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
        }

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
