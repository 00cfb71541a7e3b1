/*
 * Turns per-position updates into one aggregate position. Process(OpenPosition) keeps a signed
 * quantity and price for each open position id. Process(groups) then folds these into a net volume
 * and a volume-weighted entry price, adds realized profit from every distinct group seen so far,
 * and passes both to Update. ClearCache wipes this state, but only once after each
 * ResetCanClearCache.
 */
namespace BRARIVIA.Cqg;

#region Using Directives

using TradeRouting2;

using OBVENO.DataFeedsCore;
using Utils.Common;
using Utils.Common.Logging;
#endregion

/// <summary>
/// Manages the portfolio position.
/// </summary>
public sealed class CqgPositionManager : SecurityPositionManager
{
    #region Fields

    private bool _canClearCache;
    /// <summary>
    /// Keyed by position id. The quantity is negative for short positions, and zero-quantity
    /// entries are never stored.
    /// </summary>
    private readonly Dictionary<int, (decimal Price, decimal Qty)> _openPos = new();
    private readonly List<PurchaseAndSalesGroup> _positionGroup = new();
    #endregion

    /// <inheritdoc />
    public CqgPositionManager(ILoggerSource logger, Position position)
        : base(logger, position)
    {
        CalculateOpenedPnL = true;
    }

    #region Public methods

    /// <summary>
    /// Process the position updates.
    /// </summary>
    public void Process(OpenPosition position)
    {
        var qty = position.Qty.ToDecimal();

        if (qty != 0m)
        {
            _openPos[position.Id] = ((decimal)position.PriceCorrect, position.IsShort ? -qty : qty);
            return;
        }
        // A zero quantity means the position closed, so its entry is dropped.
        _openPos.Remove(position.Id);
    }

    /// <summary>
    /// Process the position's group updates.
    /// </summary>
    public bool Process(List<PurchaseAndSalesGroup> groups)
    {
        var totalVolume = 0m;
        var weightedPriceSum = 0m;

        foreach (var (price, pos) in _openPos.Values)
        {
            // Prices are weighted by absolute size while the volume keeps its sign. For example,
            // long 2 at 100 and long 1 at 103 give 303 / 3 = 101.
            weightedPriceSum += price * Math.Abs(pos);
            totalVolume += pos;
        }

        // With no open volume the entry price is 0, which avoids a division by zero.
        var entryPrice = totalVolume != 0m ? weightedPriceSum / Math.Abs(totalVolume) : 0m;
        var closedPnL = GetClosedProfitLoss(groups);

        return Update(
            (int)totalVolume,
            entryPrice,
            null,
            closedPnL);
    }

    /// <summary>
    /// Clear cache.
    /// </summary>
    public void ClearCache()
    {
        // The cache is cleared at most once per ResetCanClearCache call; later calls return
        // without clearing until the flag is set again.
        if (!_canClearCache)
            return;

        _canClearCache = false;

        _openPos.Clear();
        _positionGroup.Clear();
        Position.Volume = 0m;
        Position.AveragePrice = 0m;
    }

    /// <summary>
    /// Reset <see cref="ClearCache"/> value.
    /// </summary>
    public void ResetCanClearCache()
    {
        _canClearCache = true;
    }
    #endregion

    #region Private methods
    private decimal GetClosedProfitLoss(List<PurchaseAndSalesGroup> groups)
    {
        foreach (var group in groups)
        {
            // Groups are deduplicated by Id, and the first copy seen is kept. The sum therefore
            // covers distinct groups from all calls so far.
            if (_positionGroup.Any(g => g.Id == group.Id))
                continue;

            _positionGroup.Add(group);
        }

        return _positionGroup.Sum(g => (decimal)g.RealizedProfitLoss);
    }
    #endregion
}
