namespace BRARIVIA.Fix;

public partial class FixConnector
{
    /// <summary>
    /// Two sessions, the executor's and the market data's: what they receive is queued for
    /// OnProcess, a change of their connection is checked, their errors end the connection. The
    /// connection type starts as OBVENO, with its defaults.
    /// </summary>
    public FixConnector()
    {
        _fixExecutor = new FixSession();
        _fixMarketData = new FixSession();

        foreach (var session in new[] { _fixExecutor, _fixMarketData })
        {
            session.NewMessage += Enqueue;
            session.ConnectionStateChanged += CheckConnection;
            session.Error += ProcessException;
            session.ConnectionError += ProcessException;
        }

        ConnecionType = FixConnecionType.Obveno;
    }
}
