/// <summary>
/// Holds the state an order is routed with, as plain fields behind getters and setters. Values are
/// stored with no validation, no change notification and no locking. Nothing ties one field to
/// another, so callers must keep related values consistent themselves.
/// </summary>
internal sealed class OrderRoutingContext
{
    /// <summary>
    /// Номер портфеля.
    /// </summary>
    private string _accountId;

    /// <summary>
    /// Портфель.
    /// </summary>
    private OBVENO.DataFeedsCore.Portfolio _portfolio;

    /// <summary>
    /// Stays 0 until SetSessionId is called, and 0 is not distinguished from an id that was never
    /// set.
    /// </summary>
    private long _sessionId;

    private BRARIVIA.Core.Models.Contract _qscontract;

    /// <summary>
    /// Идентификатор инструмента.
    /// </summary>
    private string _securityId;

    /// <summary>
    /// Null means no limit has been assigned; the property passes null through unchanged in both
    /// directions.
    /// </summary>
    private OBVENO.DataFeedsCore.TPlusLimits? _tPlusLimit;

    /// <summary>
    /// Параметры биржевой стратегии.
    /// </summary>
    private OBVENO.Strategies.ATM.IATMStrategy _atmStrategy;

    /// <summary>
    /// Both flags start false and change only through their setters, which accept any value without
    /// checking the other flag.
    /// </summary>
    private bool _isConfirmed;

    private bool _isSubscribed;

    /// <summary>
    /// Gets or sets номер портфеля.
    /// </summary>
    public string AccountId
    {
        get { return _accountId; }
        set { _accountId = value; }
    }

    public OBVENO.DataFeedsCore.Portfolio GetPortfolio()
    {
        return _portfolio;
    }

    public void SetPortfolio(OBVENO.DataFeedsCore.Portfolio value)
    {
        _portfolio = value;
    }

    public long GetSessionId()
    {
        return _sessionId;
    }

    public void SetSessionId(long value)
    {
        _sessionId = value;
    }

    public BRARIVIA.Core.Models.Contract Contract
    {
        get { return _qscontract; }
        set { _qscontract = value; }
    }

    /// <summary>
    /// Gets or sets идентификатор инструмента.
    /// </summary>
    public string SecurityId
    {
        get { return _securityId; }
        set { _securityId = value; }
    }

    /// <summary>
    /// An auto-property kept apart from SecurityId and Contract: setting one of them does not
    /// update the others.
    /// </summary>
    public OBVENO.DataFeedsCore.Security Security { get; set;  }

    public OBVENO.DataFeedsCore.TPlusLimits? TPlusLimit
    {
        get { return _tPlusLimit; }
        set { _tPlusLimit = value; }
    }

    public OBVENO.Strategies.ATM.IATMStrategy GetAtmStrategy()
    {
        return _atmStrategy;
    }

    public void SetAtmStrategy(OBVENO.Strategies.ATM.IATMStrategy value)
    {
        _atmStrategy = value;
    }

    public bool GetIsConfirmed()
    {
        return _isConfirmed;
    }

    public void SetIsConfirmed(bool value)
    {
        _isConfirmed = value;
    }

    public bool GetIsSubscribed()
    {
        return _isSubscribed;
    }

    public void SetIsSubscribed(bool value)
    {
        _isSubscribed = value;
    }
}
