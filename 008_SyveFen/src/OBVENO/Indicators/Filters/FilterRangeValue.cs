namespace OBVENO.Indicators
{
    /// <summary>
    /// The two ends of a range.
    /// </summary>
    public class FilterRangeValue<T>
    {
        public T Start { get; set; }

        public T End { get; set; }
    }
}
