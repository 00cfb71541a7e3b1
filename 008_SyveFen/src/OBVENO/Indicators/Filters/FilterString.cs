namespace OBVENO.Indicators
{
    /// <summary>
    /// A text setting that can be switched on and off.
    /// </summary>
    public class FilterString : FilterBase<FilterString, string>
    {
        public FilterString(bool isEnabled, bool hideEnabled)
            : base(isEnabled, hideEnabled)
        {
        }
    }
}
