namespace OBVENO.Indicators
{
    /// <summary>
    /// A text setting that can be switched on and off.
    /// </summary>
    public class FilterString : FilterBase<FilterString, string>
    {
        public FilterString()
        {
        }

        public FilterString(bool isEnabled, bool hideEnabled)
            : base(isEnabled, hideEnabled)
        {
        }

        public FilterString(string name, bool hideEnabled)
            : base(name, hideEnabled)
        {
        }
    }
}
