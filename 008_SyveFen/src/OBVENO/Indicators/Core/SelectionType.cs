namespace OBVENO.Indicators
{
    /// <summary>
    /// The side of a cluster a selection marks: bid, ask, or the side the trades show.
    /// </summary>
    public enum SelectionType
    {
        Bid,
        Ask,
        Detect,
    }
}
