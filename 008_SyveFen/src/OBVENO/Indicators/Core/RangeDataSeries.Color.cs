namespace OBVENO.Indicators
{
    /// <summary>
    /// The band's fill colour, apart from its values so that these load where WPF types are not at hand.
    /// </summary>
    public partial class RangeDataSeries
    {
        private System.Drawing.Color _rangeColor = System.Drawing.Color.FromArgb(90, System.Drawing.Color.DodgerBlue);

        public System.Windows.Media.Color RangeColor
        {
            get => _rangeColor.Convert();
            set => _rangeColor = value.Convert();
        }

        public System.Drawing.Color RenderColor => _rangeColor;
    }
}
