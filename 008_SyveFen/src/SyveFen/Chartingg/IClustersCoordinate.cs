namespace SyveFen.Chartingg
{
    /// <summary>
    /// Where the clusters' bars and price rows are on the chart.
    /// </summary>
    public interface IClustersCoordinate
    {
        int FirstVisibleBarNumber { get; }

        int LastVisibleBarNumber { get; }

        int GetXByBarNumber(int barNumber);

        int GetYByPrice(int price, bool isStartOfPriceLevel);
    }
}
