namespace OBVENO.Indicators
{
    // The field ValueDataSeries.Clear resets, held by 008's ValueDataSeries.Color.cs, which is not
    // built here: that file's Color property is a WPF type.
    public partial class ValueDataSeries
    {
        private object _colors;
    }
}
