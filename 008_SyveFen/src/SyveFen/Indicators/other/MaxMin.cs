namespace SyveFen.Indicators.other;
/// <summary>
/// Maximum minimum values.
/// </summary>
public class MaxMin
{
    /// <summary>
    /// Max value
    /// </summary>
    public double Maximum;
    /// <summary>
    /// Minimum value
    /// </summary>
    public double Minimum;
}
