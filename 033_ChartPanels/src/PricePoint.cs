/// <summary>
/// Holds one price and its timestamp, both freely settable.
/// </summary>
public sealed class PricePoint
{
    public decimal Price { get; set; }
    public DateTime Time { get; set; }
}
