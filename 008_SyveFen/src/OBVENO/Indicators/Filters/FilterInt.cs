namespace OBVENO.Indicators
{
    /// <summary>
    /// An integer setting that can be switched on and off.
    /// </summary>
    public class FilterInt : FilterBase<FilterInt, int>
    {
        public FilterInt()
        {
        }

        public FilterInt(bool isEnabled, bool hideEnabled)
            : base(isEnabled, hideEnabled)
        {
        }

        public FilterInt(string name, bool hideEnabled)
            : base(name, hideEnabled)
        {
        }

        public int Minimum { get; set; }

        public int Maximum { get; set; }
    }
}
