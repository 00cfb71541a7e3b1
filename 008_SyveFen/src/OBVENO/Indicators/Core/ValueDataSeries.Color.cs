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
    }
}
