/*
 * Immutable value carrying a reset request: whether to cancel orders, whether to reset the
 * portfolio, and the TaskCompletionSource through which the requester awaits completion.
 * EntityType is fixed as Reset.
 */
using System.Threading.Tasks;
using BRARIVIA.Core.Models;

internal readonly struct ResetEntity : IEntity
{
    private readonly TaskCompletionSource<object> _completionSource;
    private readonly bool _cancelOrders;
    private readonly bool _resetPortfolio;

    public ResetEntity(bool cancelOrders, bool resetPortfolio, TaskCompletionSource<object> completionSource)
    {
        _cancelOrders = cancelOrders;
        _resetPortfolio = resetPortfolio;
        _completionSource = completionSource;
    }

    public EntityTypes EntityType
    {
        get { return EntityTypes.Reset; }
    }

    public TaskCompletionSource<object> GetCompletionSource()
    {
        return _completionSource;
    }

    public bool GetCancelOrders()
    {
        return _cancelOrders;
    }

    public bool ResetPortfolio
    {
        get { return _resetPortfolio; }
    }
}
