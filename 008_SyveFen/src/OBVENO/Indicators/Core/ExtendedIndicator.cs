namespace OBVENO.Indicators
{
    /// <summary>
    /// Base of the indicators the chart's indicator list creates by type.
    /// </summary>
    public abstract class ExtendedIndicator : Indicator
    {
        protected ExtendedIndicator()
        {
        }

        protected ExtendedIndicator(bool useCandles)
            : base(useCandles)
        {
        }
    }
}
