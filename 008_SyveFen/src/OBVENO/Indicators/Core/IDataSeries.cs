namespace OBVENO.Indicators
{
    /// <summary>
    /// One series of values an indicator computes, one value for each bar.
    /// </summary>
    public interface IDataSeries
    {
        string Name { get; }

        int Count { get; }

        decimal this[int bar] { get; set; }

        void Clear();
    }
}
