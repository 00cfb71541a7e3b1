/// <summary>
/// Marks the platform's own bar builders (CandleCreator and its descendants), which keep the chart's
/// indicator bars beside the raw store.
/// </summary>
public interface ICandleCreator
{
}
