namespace OBVENO.Indicators
{
    /// <summary>
    /// The series' colour, apart from its values so that these load where WPF types are not at hand.
    /// </summary>
    public partial class ValueDataSeries
    {
        private System.Drawing.Color _color = System.Drawing.Color.Blue;

        public System.Windows.Media.Color Color
        {
            get => System.Windows.Media.Color.FromArgb(_color.A, _color.R, _color.G, _color.B);
            set => _color = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
        }

        private BarColors _colors;

        /// <summary>
        /// The colour each bar is drawn in: the series' colour, unless the indicator gave the bar
        /// its own.
        /// </summary>
        public BarColors Colors => _colors ??= new BarColors(this);

        public sealed class BarColors
        {
            private readonly ValueDataSeries _series;
            private readonly System.Collections.Generic.Dictionary<int, System.Drawing.Color> _colors = new();

            internal BarColors(ValueDataSeries series)
            {
                _series = series;
            }

            public System.Drawing.Color this[int bar]
            {
                get => _colors.TryGetValue(bar, out var color) ? color : _series._color;
                set => _colors[bar] = value;
            }
        }
    }
}
