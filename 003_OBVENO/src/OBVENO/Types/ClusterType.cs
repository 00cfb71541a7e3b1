/*
 * Selects which figure a cluster shows, single or combined, such as bid, delta or imbalance.
 */
namespace OBVENO.Types
{
    public enum ClusterType
    {
        Bid,
        Ask,
        Delta,
        Volume,
        Tick,
        BidAsk,
        VolDelta,
        Imbalance
    }
}
