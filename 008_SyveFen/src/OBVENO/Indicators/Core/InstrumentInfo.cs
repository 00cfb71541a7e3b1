namespace OBVENO.Indicators
{
    /// <summary>
    /// The instrument an indicator runs on, as its chart gives it: name, exchange, price step and
    /// the exchange's time zone (hours from UTC).
    /// </summary>
    public sealed class InstrumentInfo : IInstrumentInfo
    {
        public InstrumentInfo(string instrument, string exchange, decimal tickSize, int timeZone)
        {
            Instrument = instrument;
            Exchange = exchange;
            TickSize = tickSize;
            TimeZone = timeZone;
        }

        public string Instrument { get; }

        public string Exchange { get; }

        public decimal TickSize { get; }

        public int TimeZone { get; }
    }
}
