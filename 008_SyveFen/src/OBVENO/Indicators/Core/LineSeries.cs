namespace OBVENO.Indicators
{
    /// <summary>
    /// A horizontal level at a fixed value on the indicator's panel.
    /// </summary>
    public partial class LineSeries
    {
        public LineSeries(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public decimal Value { get; set; }

        public LineDashStyle LineDashStyle { get; set; }
    }
}
