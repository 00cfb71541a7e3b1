namespace OBVENO.Indicators
{
    /// <summary>
    /// A decimal setting that can be switched on and off.
    /// </summary>
    public class Filter : FilterBase<Filter, decimal>
    {
        public Filter()
        {
        }

        public Filter(bool isEnabled, bool hideEnabled)
            : base(isEnabled, hideEnabled)
        {
        }

        public Filter(string name, bool hideEnabled)
            : base(name, hideEnabled)
        {
        }

        public decimal Minimum { get; set; }

        public decimal Maximum { get; set; }
    }
}
