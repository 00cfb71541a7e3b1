namespace OBVENO.Indicators
{
    /// <summary>
    /// The level's colour, apart from its value so that this loads where WPF types are not at hand.
    /// </summary>
    public partial class LineSeries
    {
        public System.Windows.Media.Color Color { get; set; }
    }
}
