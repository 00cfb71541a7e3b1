namespace BRARIVIA.Bitget;

using OBVENO.DataFeedsCore;

/// <summary>
/// The connector's order books (the platform's <see cref="OBVENO.DataFeedsCore.Dom.DomBuilder"/>). Starting a
/// security's book subscribes its book channel (<see cref="BitgetConnector.LinkSecurity"/>).
/// </summary>
public class DomBuilder : OBVENO.DataFeedsCore.Dom.DomBuilder
{
    private readonly Func<Security, Task> _start;

    public DomBuilder(Func<Security, Task> start)
    {
        _start = start;
    }

    public Task StartDom(Security security) => _start(security);
}
