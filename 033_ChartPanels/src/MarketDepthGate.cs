/// <summary>
/// Tells whether the chart data connector is attached, which enables its market data and logo.
/// </summary>
public interface MarketDepthGate : IToggleable
{
}
