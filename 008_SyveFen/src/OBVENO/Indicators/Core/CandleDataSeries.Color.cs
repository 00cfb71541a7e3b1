namespace OBVENO.Indicators
{
    /// <summary>
    /// The candles' colours, apart from their values so that these load where WPF types are not at hand.
    /// </summary>
    public partial class CandleDataSeries
    {
        private System.Drawing.Color _upCandleColor = System.Drawing.Color.Green;
        private System.Drawing.Color _downCandleColor = System.Drawing.Color.Red;
        private System.Drawing.Color _borderColor = System.Drawing.Color.Gray;

        public System.Windows.Media.Color UpCandleColor
        {
            get => _upCandleColor.Convert();
            set => _upCandleColor = value.Convert();
        }

        public System.Windows.Media.Color DownCandleColor
        {
            get => _downCandleColor.Convert();
            set => _downCandleColor = value.Convert();
        }

        public System.Windows.Media.Color BorderColor
        {
            get => _borderColor.Convert();
            set => _borderColor = value.Convert();
        }
    }
}
