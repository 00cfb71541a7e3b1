namespace SyveFen.Chartingg
{
    /// <summary>
    /// What a cluster filter compares with its value: a side's or the whole volume, the trades,
    /// or either as a percentage of the candle's largest.
    /// </summary>
    public enum EjectoinClusterType
    {
        Volume,
        Trades,
        Bid,
        Ask,
        RelativeVolume,
        RelativeTrades,
    }
}
