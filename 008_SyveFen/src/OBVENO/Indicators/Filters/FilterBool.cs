namespace OBVENO.Indicators
{
    /// <summary>
    /// A yes/no setting that can be switched on and off.
    /// </summary>
    public class FilterBool : FilterBase<FilterBool, bool>
    {
        public FilterBool()
        {
        }

        public FilterBool(bool isEnabled, bool hideEnabled)
            : base(isEnabled, hideEnabled)
        {
        }

        public FilterBool(string name, bool hideEnabled)
            : base(name, hideEnabled)
        {
        }
    }
}
