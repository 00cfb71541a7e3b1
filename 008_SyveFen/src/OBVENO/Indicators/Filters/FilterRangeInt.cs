namespace OBVENO.Indicators
{
    /// <summary>
    /// A range of integers that can be switched on and off.
    /// </summary>
    public class FilterRangeInt : FilterBase<FilterRangeInt, FilterRangeValue<int>>
    {
        public FilterRangeInt(bool isEnabled, bool hideEnabled)
            : base(isEnabled, hideEnabled)
        {
        }
    }
}
