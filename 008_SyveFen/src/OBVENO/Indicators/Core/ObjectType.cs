namespace OBVENO.Indicators
{
    /// <summary>
    /// The shape an indicator marks a price with.
    /// </summary>
    public enum ObjectType
    {
        Circle,
        Diamond,
        Rectangle,
        Triangle,
        Point,
        Square,
    }
}
