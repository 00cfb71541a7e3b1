using System.Collections.Generic;
using OBVENO.DataFeedsCore;

/// <summary>
/// Keeps the depth of each instrument: updates go in level by level, and the changed levels come out.
/// </summary>
internal interface IDepthProvider {
    ICollection<MarketDepth> GetDepths(Security security);

    void UpdateDepth(Security security, MarketDepth marketDepth);
}
