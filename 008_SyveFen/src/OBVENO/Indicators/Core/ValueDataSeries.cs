using System.Collections.Generic;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A series of decimal values by bar index. Bars never written read as 0.
    /// </summary>
    public partial class ValueDataSeries : IDataSeries
    {
        private readonly List<decimal> _values = new List<decimal>();
        private readonly HashSet<int> _pointsOfEndLine = new HashSet<int>();

        public ValueDataSeries(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public VisualMode VisualType { get; set; }

        public int Width { get; set; } = 1;

        public bool IsHidden { get; set; }

        public bool DrawAbovePrice { get; set; }

        public DataSeriesType Type => DataSeriesType.Value;

        public bool IgnoredByAlerts { get; set; }

        /// <summary>
        /// The series takes part in the panel's vertical scale.
        /// </summary>
        public bool ScaleIt { get; set; } = true;

        public bool ShowCurrentValue { get; set; }

        /// <summary>
        /// Decimal places of the values shown; StringFormat, where set, formats them instead.
        /// </summary>
        public int Digits { get; set; }

        public string StringFormat { get; set; }

        public LineDashStyle LineDashStyle { get; set; }

        /// <summary>
        /// Bars whose value is 0 are drawn too.
        /// </summary>
        public bool ShowZeroValue { get; set; }

        public bool ShowTooltip { get; set; } = true;

        public bool ShowNameOnMouseOver { get; set; }

        public bool UseMinimizedModeIfEnabled { get; set; }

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

        /// <summary>
        /// The line ends at the bar: it is not drawn on to the next one.
        /// </summary>
        public void SetPointOfEndLine(int bar) => _pointsOfEndLine.Add(bar);

        public bool IsPointOfEndLine(int bar) => _pointsOfEndLine.Contains(bar);

        /// <summary>
        /// The bar after a line's end starts a new line.
        /// </summary>
        public bool IsThisPointOfStartBar(int bar) => _pointsOfEndLine.Contains(bar - 1);

        public void Clear()
        {
            _values.Clear();
            _pointsOfEndLine.Clear();
        }
    }
}
