namespace OBVENO.Indicators
{
    /// <summary>
    /// The instrument an indicator is computed for.
    /// </summary>
    public interface IInstrumentInfo
    {
        string Instrument { get; }

        decimal TickSize { get; }
    }
}
