namespace OBVENO.Indicators
{
    /// <summary>
    /// The two edges of a range at one bar.
    /// </summary>
    public class RangeValue
    {
        public decimal Upper { get; set; }

        public decimal Lower { get; set; }
    }
}
