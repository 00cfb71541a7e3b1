/*
 * Connects the trading core to FIX 4.4 servers through QuickFix sessions: one executor session,
 * plus an optional second session for market data. Behaviour is chosen by ConnecionType (Obveno,
 * Quik, Cts, TradingTechnologies, Exante). Setting ConnecionType runs Reset, which seeds
 * IdGenerator, applies per-type defaults and builds the depth provider. OnConnect then validates
 * the settings, may start a helper process, opens the executor session and sends Logon; when the
 * server's Logon comes back, positions and orders are requested and the market-data session is
 * logged on if used. OnProcess routes each incoming MsgType to handlers that update securities,
 * depth, ticks, orders, trades, positions and portfolios through base-class Process* methods.
 * Outgoing requests are built per type, and their ids are kept in _subscription and
 * _securityFilterRequests so replies can be matched.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text;

using OBVENO.DataFeedsCore;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Compression;
using Utils.Common.Logging;

using QuickFix;
using QuickFix.Fields;
using QuickFix.FIX44;

namespace BRARIVIA.Fix;

public partial class FixConnector : OBVENO.DataFeedsCore.BaseConnector<QuickFix.Message, string, string>, ISupportTPlusLimits
{
    /// <summary>
    /// Custom MsgType values outside the FIX 4.4 set. OnProcess routes them to the Exante portfolio
    /// report and reject handlers, which read custom tags such as 20020 and 20023 from a plain
    /// QuickFix.Message.
    /// </summary>
    private const string PortfolioReportMsgType = "UASR";
    private const string PortfolioRejectMsgType = "UASJ";

    /// <summary>
    /// Maps each MDReqID sent by OnSubscribeMarketData to the subscribed security, so snapshot and
    /// incremental messages that echo MDReqID resolve even without symbol fields. Entries are only
    /// added, and Add throws if an id comes back twice.
    /// </summary>
    private readonly Dictionary<string, Security> _subscription = new();
    /// <summary>
    /// Pending security searches keyed by SecurityReqID. An entry is added before the request is
    /// sent. It is removed when the result is raised, either by OnMarketDataRequestUnsubscribeDone
    /// once the expected count of instruments has been handled, or by the Obveno/Quik list handler
    /// after one SecurityList.
    /// </summary>
    private readonly Dictionary<string, PendingSearch> _securityFilterRequests = new();

    /// <summary>
    /// Carries Logon, orders, cancels and positions. It also carries market data and searches
    /// unless UseMarketDataConnection is true (see _getMessageSession).
    /// </summary>
    private readonly FixSession _fixExecutor;
    /// <summary>
    /// Used only when UseMarketDataConnection is true. It is connected and logged on from
    /// ProcessMessageLogon after the executor's Logon reply arrives.
    /// </summary>
    private readonly FixSession _fixMarketData;

    private FixConnecionType _connecionType = FixConnecionType.Obveno;
    /// <summary>
    /// Rebuilt by _resetBase for the current connection type. The market data handlers call Connect
    /// before and Disconnect after the entries of each message, and its callbacks feed
    /// ProcessMarketDepths and ProcessBestBidAsk.
    /// </summary>
    private IMarketDataFeed _provider;
    private bool _supportOCO;
    private bool _supportRussian;
    private bool _supportAmericanFutures;
    private bool _supportAmericanStocks;
    /// <summary>
    /// Set by OnDisconnect and cleared by OnConnect. Together with _isLogon it decides the flag
    /// that CheckConnection and ProcessException pass to OnDisconnected.
    /// </summary>
    private bool _isDisconnecting;
    /// <summary>
    /// True from the moment a Logon is sent until the server's Logon reply is processed. While it
    /// is true, a Logout with text raises an error, and a session exception also kills the helper
    /// process.
    /// </summary>
    private bool _isLogon;
    private TPlusLimits? _tPlusLimit;
    private bool _quikSearchAllSecurities;
    /// <summary>
    /// Account strings sent in the Cts Logon RawData field: CtsAccountType Sim picks _ctsDemo, and
    /// any other value picks _ctsReal.
    /// </summary>
    private readonly string _ctsDemo = "CTSDEMO_UATSA";
    private readonly string _ctsReal = "CTSLIVE_UATSA";
    private CtsAccountTypes _ctsAccountType;

    /// <summary>
    /// Exante only: holds the server symbol and SecurityIDSource for each security. It is filled
    /// while handling a SecurityList and read back when subscribing and when registering, modifying
    /// or cancelling orders, because those Exante requests carry both fields.
    /// </summary>
    private readonly Dictionary<Security, InstrumentKey> _symbolDictionary = new ();
    /// <summary>
    /// Created by _resetExante. Its activations request Exante portfolios again, faster right after
    /// a fill.
    /// </summary>
    private ResettableTimer _tfillReportTimer;
    /// <summary>
    /// Set on an Exante TRADE report and cleared by the next timer activation, which then lengthens
    /// the period to four seconds.
    /// </summary>
    private bool _is_Fill;
    /// <summary>
    /// Holds a single helper process: either the one started by the Quik autostart, or a stunnel
    /// that was started or adopted. _off_runStunnel does nothing while it is set, and
    /// _off_KillStunnel kills whatever it holds.
    /// </summary>
    private Process _process;

    /// <summary>
    /// Exante symbol aliases, with the server symbol as key and the code shown to users as value.
    /// Exante searches map a value back to its key, and security list handling maps a key forward
    /// to its value.
    /// </summary>
    private static readonly Dictionary<string, string> _securityCodesIndices = new()
    {
        { "MICEXINDEXCF", "MIX" }
    };

    /// <summary>
    /// The setter runs Reset, which overwrites targets, sender and feature flags. For
    /// TradingTechnologies and Exante it also overwrites addresses, ports and login, so assign the
    /// type before the other connection settings.
    /// </summary>
    public FixConnecionType ConnecionType
    {
        get => _connecionType;
        set
        {
            _connecionType = value;
            Reset();
        }
    }

    /// <summary>
    /// Reads the executor address but writes both addresses. Set ExecutorAddress or
    /// MarketDataAddress afterwards to give the two sessions different hosts.
    /// </summary>
    public string Address
    { 
        get => ExecutorAddress;
        set
        {
            ExecutorAddress = value;
            MarketDataAddress = value;
        }
    }
    
    /// <summary>
    /// Reads the executor port but writes both ports, the same way Address does.
    /// </summary>
    public int Port
    {
        get => ExecutorPort;
        set
        {
            ExecutorPort = value;
            MarketDataPort = value;
        }
    }
    
    public string ExecutorAddress { get; set; }
    public int ExecutorPort { get; set; }

    public string MarketDataAddress { get; set; }
    public int MarketDataPort { get; set; }

    public string Login { get; set; }
    public string Password { get; set; }
    public bool UseMarketDataConnection { get; set; }
    
    /// <summary>
    /// Forwards to the session objects. The logon, logout, test request and resend handlers compare
    /// incoming CompIDs with these values to tell which session a message belongs to.
    /// </summary>
    public string TargetExecutor
    {
        get => _fixExecutor.TargetId;
        set => _fixExecutor.TargetId = value;
    }
    public string TargetMarketData
    {
        get => _fixMarketData.TargetId;
        set => _fixMarketData.TargetId = value;
    }

    /// <summary>
    /// Reads the executor sender but writes both sessions. OnConnect assigns it from Login for
    /// Obveno, Quik and TradingTechnologies.
    /// </summary>
    public string SenderId
    {
        get => SenderExecutor;
        set
        {
            SenderExecutor = value;
            SenderMarketData = value;
        }
    }

    public string SenderExecutor
    {
        get => _fixExecutor.SenderId;
        set => _fixExecutor.SenderId = value;
    }

    public string SenderMarketData
    {
        get => _fixMarketData.SenderId;
        set => _fixMarketData.SenderId = value;
    }

    /// <summary>
    /// These flags are set only by the per-type reset methods, so they change when ConnecionType is
    /// assigned.
    /// </summary>
    public override bool IsSupportedServerOCO => _supportOCO;
    public override bool IsSupportedStopOrders => true;
    public override bool IsSupportedTradingFunctions => true;
    public override bool IsSupportedRussianMarket => _supportRussian;
    public override bool IsSupportedAmericanFutures => _supportAmericanFutures;
    public override bool IsSupportedAmericanStocks => _supportAmericanStocks;

    public string PortfolioName { get; set; }

    #region Connector Region

    /// <summary>
    /// Connect sequence: validate, set the sender, start any helper process, copy heartbeats, then
    /// open the executor session. The market-data session is opened later from ProcessMessageLogon.
    /// </summary>
    protected override void OnConnect()
    {
        // Validate throws before any session is opened or process started, so a bad configuration
        // leaves nothing running.
        Validate();

        // OBVENO, QUIK and TT take SenderCompID from Login. CTS and Exante keep the sender set by
        // their reset.
        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
                SenderId = Login;
                break;

            case FixConnecionType.Quik:
                SenderId = Login;
                // The Quik helper is started before the FIX socket is opened;
                // _off_AutostartQuikWithObveno returns quietly when QuikPath is unset or missing.
                _off_AutostartQuikWithObveno();
                break;

            case FixConnecionType.Cts:
            case FixConnecionType.Exante:
                _off_runStunnel();
                break;

            case FixConnecionType.TradingTechnologies:
                SenderId = Login;
                _off_runStunnel();
                break;
        }

        // Copied to both sessions on each connect, so a value set by a reset method or by the user
        // after construction is what the sessions use.
        _fixExecutor.HeartbeatTimeout = HeartbeatTimeout;
        _fixMarketData.HeartbeatTimeout = HeartbeatTimeout;

        // Cleared so that disconnects after this connect are reported as unrequested until
        // OnDisconnect runs again.
        _isDisconnecting = false;

        // On failure TryConnectToExecutor has already raised the error and called OnDisconnected,
        // so base.OnConnect is skipped.
        if (!TryConnectToExecutor())
            return;
        
        base.OnConnect();
    }

    /// <summary>
    /// Address and Port read the executor pair. Target checks apply only with two sessions, because
    /// the targets must differ for the CompID routing in the logon, logout and test request
    /// handlers to work. Cts also needs a stunnel endpoint.
    /// </summary>
    private void Validate()
    {
        if (string.IsNullOrWhiteSpace(Address))
            throw new InvalidOperationException("Address is invalid");
        
        if (Port <= 0)
            throw new InvalidOperationException("Port is invalid");

        if (string.IsNullOrWhiteSpace(Login))
            throw new InvalidOperationException("Login is invalid");

        if (string.IsNullOrWhiteSpace(Password))
            throw new InvalidOperationException("Password is invalid");

        if (UseMarketDataConnection && string.IsNullOrWhiteSpace(TargetExecutor))
            throw new InvalidOperationException("TargetExecutor is invalid");
        
        if (UseMarketDataConnection && string.IsNullOrWhiteSpace(TargetMarketData))
            throw new InvalidOperationException("TargetMarketData is invalid");

        if (UseMarketDataConnection && TargetMarketData == TargetExecutor)
            throw new InvalidOperationException("TargetExecutor and TargetMarketData must be different");

        if (ConnecionType == FixConnecionType.Cts)
        {
            if (string.IsNullOrWhiteSpace(StunnelAddress))
                throw new InvalidOperationException("StunnelAddress is invalid");

            if (StunnelPort <= 0)
                throw new InvalidOperationException("StunnelPort is invalid");
        }
    }

    /// <summary>
    /// Seeds IdGenerator, pushes the type to both sessions, applies per-type defaults and finally
    /// rebuilds the depth provider; an unknown enum value throws before any defaults change.
    /// </summary>
    private void Reset()
    {
        // Quik seeds with milliseconds since local midnight, so at 10:00:00.000 the seed is
        // 36,000,000 and it always stays below 86,400,000; the other types seed with
        // DateTime.Now.Ticks, a far larger number.
        var timestamp = ConnecionType == FixConnecionType.Quik
                            ? (long) (DateTime.Now - DateTime.Today).TotalMilliseconds
                            : DateTime.Now.Ticks;
        IdGenerator.Reset(timestamp);

        _fixExecutor.ConnecionType = ConnecionType;
        _fixMarketData.ConnecionType = ConnecionType;

        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
                _resetObveno();
                break;

            case FixConnecionType.Quik:
                _resetQuik();
                break;

            case FixConnecionType.Cts:
                _resetCts();
                break;

            case FixConnecionType.TradingTechnologies:
                _resetTradingTechnologies();
                break;

            case FixConnecionType.Exante:
                _resetExante();
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }

        // Runs last so the provider matches the type whose defaults were just applied.
        _resetBase();
    }

    /// <summary>
    /// Each call creates a fresh provider for the type and subscribes the depth and level-one
    /// callbacks to it.
    /// </summary>
    private void _resetBase()
    {
        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
                _provider = new DepthBookManager();
                break;

            case FixConnecionType.Quik:
                _provider = new MarketDepthRelay();
                break;

            case FixConnecionType.Cts:
                _provider = new DepthOfMarketFeed();
                break;

            case FixConnecionType.TradingTechnologies:
                _provider = new DepthFeed();
                break;

            case FixConnecionType.Exante:
                _provider = new SnapshotDepthFeed();
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }
        _provider.SubscribeMarketDepth(OnResumeSecurityMessages);
        _provider.SubscribeLevelOne(OnResumeBestBidAsk);
    }

    /// <summary>
    /// Opens the executor socket and sends Logon. It returns false only when the socket connect
    /// throws; a true result means Logon was sent, not that it was accepted.
    /// </summary>
    private bool TryConnectToExecutor()
    {
        LoggerHelper.LogInfo(this,"Connecting to Executor over FIX");

        try
        {
            // The local sequence number is reset before connecting, to match ResetSeqNumFlag=true
            // in the Logon below.
            _fixExecutor.ResetSeqNum();
            _fixExecutor.Connect(ExecutorAddress, ExecutorPort);
        }
        catch (Exception ex)
        {
            // On a failed connect the session is closed, the error raised and
            // OnDisconnected(false) called here, so the caller only has to stop.
            LoggerHelper.LogError(this, "Connecting to Executor failed", ex, true);
            _fixExecutor.Disconnect();
            RaiseError(ex);
            OnDisconnected(false);
            return false;
        }

        // Set before sending so that a Logout or exception during the handshake is treated as a
        // logon failure.
        _isLogon = true;

        // HeartBtInt is whole seconds: 30 s gives 30, and 2.5 s gives 2 because the cast
        // truncates.
        var message = new Logon
        {
            EncryptMethod = new EncryptMethod(EncryptMethod.NONE),
            HeartBtInt = new HeartBtInt((int) HeartbeatTimeout.TotalSeconds),
            ResetSeqNumFlag = new ResetSeqNumFlag(true)
        };

        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Quik:
                message.Username = new Username(Login);
                message.Password = new Password(Password);
                break;

            // Besides Username and Password, a Cts Logon carries the account string in RawData
            // with its length in RawDataLength, plus three NoMsgTypes entries.
            case FixConnecionType.Cts:
                message.Username = new Username(Login);
                message.Password = new Password(Password);
                {
                    var acc = CtsAccountType == CtsAccountTypes.Sim ? _ctsDemo : _ctsReal;

                    // RawDataLength must equal the string's length, so it is computed from the
                    // chosen string rather than fixed.
                    message.SetField(new StringField(Tags.RawData, acc));
                    message.SetField(new IntField(Tags.RawDataLength, acc.Length));

                    message.AddGroup(new Logon.NoMsgTypesGroup { RefMsgType = new RefMsgType("B") });
                    message.AddGroup(new Logon.NoMsgTypesGroup { RefMsgType = new RefMsgType("D") });
                    message.AddGroup(new Logon.NoMsgTypesGroup { RefMsgType = new RefMsgType("AF") });
                }
                break;

            case FixConnecionType.TradingTechnologies:
                // TradingTechnologies sends the password in RawData and sets no Username.
                message.RawData = new RawData(Password);
                break;

            case FixConnecionType.Exante:
                // Exante sends only Password; the user is not put into Username here.
                message.Password = new Password(Password);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }

        _fixExecutor.Send(message);

        LoggerHelper.LogInfo(this, "Login to server [{0}]", Login);
        return true;
    }

    /// <summary>
    /// Same handshake for the market-data session, but with no result: failures are reported
    /// inside. There is no Cts branch, so for Cts the default throws after the socket has been
    /// connected.
    /// </summary>
    private void TryConnectToMarketData()
    {
        LoggerHelper.LogInfo(this, "Connecting to Market Data over FIX");

        try
        {
            _fixMarketData.ResetSeqNum();
            _fixMarketData.Connect(MarketDataAddress, MarketDataPort);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "Connecting to Market Data failed", ex, true);
            _fixMarketData.Disconnect();
            RaiseError(ex);
            OnDisconnected(false);
            return;
        }

        // Shares the same flag as the executor handshake; either session's Logon reply clears it.
        _isLogon = true;

        var message = new Logon
        {
            EncryptMethod = new EncryptMethod(EncryptMethod.NONE),
            HeartBtInt = new HeartBtInt((int) HeartbeatTimeout.TotalSeconds),
            ResetSeqNumFlag = new ResetSeqNumFlag(true)
        };

        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Quik:
                message.Username = new Username(Login);
                message.Password = new Password(Password);
                break;
            
            case FixConnecionType.TradingTechnologies:
                message.RawData = new RawData(Password);
                break;

            case FixConnecionType.Exante:
                message.Password = new Password(Password);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        _fixMarketData.Send(message);

        LoggerHelper.LogInfo(this, "Login to server [{0}]", Login);
    }

    /// <summary>
    /// Returns while any session that is in use is still connected. With two sessions, for example,
    /// an executor drop with market data still up returns here. Otherwise it kills the helper
    /// process and reports the disconnect.
    /// </summary>
    private void CheckConnection()
    {
        LoggerHelper.LogInfo(this, "CheckConnection [{0}/{1}]", _fixExecutor.IsConnected, _fixMarketData.IsConnected);

        if (_fixExecutor.IsConnected || (UseMarketDataConnection && _fixMarketData.IsConnected))
            return;

        _off_KillStunnel();

        // The flag is true only when the user did not ask to disconnect and no logon was in
        // progress.
        OnDisconnected(!_isDisconnecting && !_isLogon);
    }

    /// <summary>
    /// Logs and raises the session error. During a logon it also kills the helper process before
    /// reporting the disconnect with the same flag rule as CheckConnection.
    /// </summary>
    private void ProcessException(Exception ex)
    {
        LoggerHelper.LogError(this, "Session Exception", ex, true);

        if (_isLogon)
        {
            LoggerHelper.LogWarn(this, "Login to server");
            _off_KillStunnel();
        }

        RaiseError(ex);
        OnDisconnected(!_isDisconnecting && !_isLogon);
    }

    /// <summary>
    /// Marks the disconnect as requested and sends Logout on each connected session. The sockets
    /// themselves are closed by ProcessMessageLogout when the server's Logout comes back.
    /// </summary>
    protected override void OnDisconnect()
    {
        LoggerHelper.LogInfo(this, "Disconnecting from server");

        _isDisconnecting = true;

        if (_fixMarketData.IsConnected)
            _fixMarketData.Send(new Logout());

        if (_fixExecutor.IsConnected)
            _fixExecutor.Send(new Logout());
    }

    /// <summary>
    /// Picks the session for searches and subscriptions; order traffic always uses _fixExecutor.
    /// </summary>
    private FixSession _getMessageSession()
    {
        return UseMarketDataConnection ? _fixMarketData : _fixExecutor;
    }

    /// <summary>
    /// Registers a PendingSearch under a new SecurityReqID, then sends the type-specific request
    /// carrying that id.
    /// </summary>
    protected override void OnSearchSecurities(SecurityFilter filter)
    {
        var id = IdGenerator.GetString();

        LoggerHelper.LogInfo(this, "Search securities SecurityReqID [{0}] {1}", id, filter);

        // Registered before sending so that a fast reply can find it; Add throws if IdGenerator
        // ever repeats an id.
        _securityFilterRequests.Add(id, new PendingSearch(id, filter));

        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Quik:
                _searchSecuritiesMarketData(filter, id);
                break;

            case FixConnecionType.Cts:
                _searchSecuritiesCts(filter, id);
                break;

            case FixConnecionType.TradingTechnologies:
                _searchSecuritiesTradingTechnologies(filter, id);
                break;

            case FixConnecionType.Exante:
                _searchSecuritiesExante(filter, id);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }
    }

    /// <summary>
    /// Turns a security id string into a SecurityFilter and runs the filter search. Id shapes that
    /// do not match a type's rule start no request.
    /// </summary>
    protected override void OnSearchSecurities(string securityId)
    {
        LoggerHelper.LogInfo(this, "Search securities by SecurityId [ {0} ]", securityId);

        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Quik:
            {
                // OBVENO and QUIK ids have the form code@exchange. Any other shape starts no search.
                var values = securityId.Split('@');
                if (values.Length == 2)
                {
                    OnSearchSecurities(new SecurityFilter
                    {
                        Id = securityId,
                        Code = values[0],
                        Exchange = values[1]
                    });
                }
            }
                break;

            // Cts ids must split on spaces into exactly three parts, and the middle part becomes
            // Code: "p1 CODE p3" gives Code "CODE".
            case FixConnecionType.Cts:
            {
                var values = securityId.Split(' ');
                if (values.Length == 3)
                {
                    OnSearchSecurities(new SecurityFilter
                    {
                        Id = securityId,
                        Code = values[1]
                    });
                }
            }
                break;

            case FixConnecionType.Exante:
            {
                // Exante: everything from the first dot on is dropped, so "ABC.EXCH" searches Code
                // "ABC". Id is left unset, so _searchSecuritiesExante uses Code.
                var values = securityId.IndexOf('.');
                if (values != -1)
                    securityId = securityId.Substring(0, values);

                OnSearchSecurities(new SecurityFilter
                {
                    Code = securityId,
                });
            }
                break;

            case FixConnecionType.TradingTechnologies:
                // ignored
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Stores the security under a new MDReqID before sending, so replies echoing that id resolve
    /// to it, then sends the type-specific MarketDataRequest.
    /// </summary>
    protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
    {
        var id = IdGenerator.GetString();

        _subscription.Add(id, security);

        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Quik:
                {
                    _subscribeObvenoAndQuik(security, id);
                    break;
                }

            case FixConnecionType.Cts:
                {
                    _subscribeCts(security, id);
                    break;
                }

            case FixConnecionType.TradingTechnologies:
                {
                    _subscribeTT(security, id);
                    break;
                }

            case FixConnecionType.Exante:
                {
                    _subscribeExante(security, id);
                    break;
                }

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }
    }

    /// <summary>
    /// Chooses which P&amp;L and average-price values the position manager computes for each
    /// connection type.
    /// </summary>
    protected override ISecurityPositionManager CreatePositionManager(Position position)
    {
        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
                return new SecurityPositionManager(this, position);

            case FixConnecionType.Cts:
            case FixConnecionType.TradingTechnologies:
                return new SecurityPositionManager(this, position) {CalculateOpenedPnL = true};

            case FixConnecionType.Quik:
                // For Quik FORTS securities two user settings decide average price and opened PnL,
                // and closed PnL is always computed. Other Quik securities always compute opened
                // and closed PnL.
                if (position.Security.IsForts())
                {
                    return new SecurityPositionManager(this, position)
                    {
                        CalculateAveragePrice = QuikFuturesAveragePriceType == FuturesAveragePriceTypes.AveragePrice,
                        CalculateOpenedPnL = QuikFuturesOpenedPnlType == FuturesOpenedPnlTypes.CalculatedByAvgPrice,
                        CalculateClosedPnL = true
                    };
                }
                else
                {
                    return new SecurityPositionManager(this, position)
                    {
                        CalculateOpenedPnL = true,
                        CalculateClosedPnL = true
                    };
                }

            case FixConnecionType.Exante:
                return new SecurityPositionManager(this, position) {CalculateClosedPnL = true};

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }
    }

    /// <summary>
    /// Adapter for the provider's depth callback; the lambda ignores its argument and returns the
    /// depths already built.
    /// </summary>
    private void OnResumeSecurityMessages(Security security, ICollection<OBVENO.DataFeedsCore.MarketDepth> depths)
    {
        ProcessMarketDepths(security, _ => depths);
    }

    /// <summary>
    /// Adapter for the provider's level-one callback; the trailing argument is always an empty
    /// string.
    /// </summary>
    private void OnResumeBestBidAsk(Security security, MarketDataType dataType, DateTime time, decimal price, decimal volume)
    {
        ProcessBestBidAsk(security, time, dataType, price, volume, string.Empty);
    }

    #endregion

    #region ProcessMessage

    /// <summary>
    /// Routes by the header MsgType. The casts assume QuickFix built typed FIX44 objects for
    /// standard types, and a mismatch would throw InvalidCastException. The two custom types stay
    /// plain Message objects; anything unknown is only logged.
    /// </summary>
    protected override void OnProcess(QuickFix.Message message)
    {
        var msgType = message.Header.GetField(Tags.MsgType);
        switch (msgType)
        {
            case MsgType.LOGON:
                ProcessMessageLogon((Logon) message);
                break;

            case MsgType.LOGOUT:
                ProcessMessageLogout((Logout) message);
                break;

            case MsgType.HEARTBEAT:
                ProcessMessageHeartbeat((Heartbeat) message);
                break;

            case MsgType.TEST_REQUEST:
                ProcessMessageTestRequest((TestRequest) message);
                break;

            case MsgType.RESEND_REQUEST:
                ProcessMessageResendRequest((ResendRequest) message);
                break;

            case MsgType.SEQUENCE_RESET:
                ProcessMessageSequenceReset((SequenceReset) message);
                break;

            case MsgType.REJECT:
                ProcessMessageReject((Reject) message);
                break;

            case MsgType.MARKET_DATA_REQUEST_REJECT:
                ProcessMessageMarketDataRequestReject((MarketDataRequestReject) message);
                break;

            case MsgType.SECURITY_LIST:
                ProcessMessageSecurityList((SecurityList) message);
                break;

            case MsgType.SECURITY_DEFINITION:
                ProcessMessageSecurityDefinition((SecurityDefinition) message);
                break;

            case MsgType.MARKET_DATA_SNAPSHOT_FULL_REFRESH:
                ProcessMessageMarketDataSnapShotFullRefresh((MarketDataSnapshotFullRefresh) message);
                break;

            case MsgType.MARKET_DATA_INCREMENTAL_REFRESH:
                ProcessMessageMarketDataIncrementalRefresh((MarketDataIncrementalRefresh) message);
                break;

            case MsgType.EXECUTION_REPORT:
                ProcessMessageExecutionReport((ExecutionReport) message);
                break;

            case MsgType.ORDER_CANCEL_REJECT:
                ProcessMessageOrderCancelReject((OrderCancelReject) message);
                break;

            case MsgType.POSITION_REPORT:
                ProcessMessagePositionReport((PositionReport) message);
                break;

            case MsgType.REQUEST_FOR_POSITIONS_ACK:
                LoggerHelper.LogInfo(this, "Request for positions acknowledged: {0}", message);
                break;

            case MsgType.COLLATERAL_REPORT:
                ProcessMessageCollateralReport((CollateralReport) message);
                break;

            case MsgType.NEWS:
                ProcessMessageNews((QuickFix.FIX44.News) message);
                break;

            case PortfolioReportMsgType:
                ProcessMessagePositionReportPortfolio(message);
                break;

            case PortfolioRejectMsgType:
                ProcessMessagePortfolioReject(message);
                break;

            default:
                LoggerHelper.LogWarn(this, "Message Unknown MsgType Header: {0}", message);
                break;
        }
    }

    /// <summary>
    /// Handles a Logon reply. The session is found by comparing either header CompID with the
    /// configured targets, so the match works whichever side's ids the header carries.
    /// </summary>
    private void ProcessMessageLogon(Logon message)
    {
        var target = message.Header.GetField(Tags.TargetCompID);
        var sender = message.Header.GetField(Tags.SenderCompID);

        LoggerHelper.LogInfo(this, "ProcessMessageLogon received from [{0}]", target);

        // An executor Logon ends the handshake and sends follow-up requests in a fixed order: the
        // Quik security list, positions, orders, and finally the market-data logon when two
        // sessions are used.
        if (target == TargetExecutor || sender == TargetExecutor)
        {
            _isLogon = false;

            _processExecutorAcknowledge();
            _processExecutorPositions();
            _processExecutorOrders();

            if (UseMarketDataConnection)
                _sendLogonMarketData();
        }
        else if (target == TargetMarketData || sender == TargetMarketData)
        {
            _isLogon = false;
        }
        else
        {
            // A Logon that matches neither target throws to the caller instead of being ignored.
            throw new InvalidOperationException($"Unsupported CompId in message [{target}] / [{sender}]");
        }

        // OnConnected fires only when the executor is connected and, with two sessions, the
        // market-data session is connected too.
        if (!_fixExecutor.IsConnected || (UseMarketDataConnection && !_fixMarketData.IsConnected))
            return;

        OnConnected();
    }

    /// <summary>
    /// Handles a Logout reply. A reason text is logged as a warning, and during a handshake it is
    /// raised as an error. The matching session is then disconnected.
    /// </summary>
    private void ProcessMessageLogout(Logout message)
    {
        // CompIDs are optional here, so missing fields become empty strings. Unless a target is
        // empty, such a message reaches the throw below.
        var target = message.Header.IsSetField(Tags.TargetCompID) ? message.Header.GetField(Tags.TargetCompID) : string.Empty;
        var sender = message.Header.IsSetField(Tags.SenderCompID) ? message.Header.GetField(Tags.SenderCompID) : string.Empty;

        var text = message.IsSetText() ? message.Text.Obj : string.Empty;

        if (!string.IsNullOrWhiteSpace(text))
        {
            LoggerHelper.LogWarn(this, "Logout From target [{0}] Reason [{1}] sender [{2}]", target, text, sender);

            // Only during a handshake is a logout text treated as an error, for example a rejected
            // login.
            if (_isLogon)
                RaiseError(new Exception(text));
        }
        else
        {
            LoggerHelper.LogInfo(this, "Logout From target [{0}] from sender [{1}]", target, sender);
        }

        if (target == TargetExecutor || sender == TargetExecutor)
        {
            _fixExecutor.Disconnect();
        }
        else if (target == TargetMarketData || sender == TargetMarketData)
        {
            _fixMarketData.Disconnect();
        }
        else
        {
            throw new InvalidOperationException($"Unsupported CompId in message [{target}] / [{sender}]");
        }
    }

    /// <summary>
    /// Logging only; no liveness state is updated.
    /// </summary>
    private void ProcessMessageHeartbeat(Heartbeat message)
    {
        var target = message.Header.GetField(Tags.TargetCompID);
        var sender = message.Header.GetField(Tags.SenderCompID);

        if (message.IsSetTestReqID())
            LoggerHelper.LogDebug(this, "HeartBeat received from target [{0}] sender [{1}] for TestRequestID [{2}]", target, sender, message.TestReqID.Obj);
        else
            LoggerHelper.LogDebug(this, "HeartBeat received from target [{0}] sender [{1}]", target, sender);
    }

    /// <summary>
    /// Answers a TestRequest with a Heartbeat that echoes its TestReqID, sent on the session whose
    /// target matches; unknown CompIDs throw.
    /// </summary>
    private void ProcessMessageTestRequest(TestRequest message)
    {
        var target = message.Header.GetField(Tags.TargetCompID);
        var sender = message.Header.GetField(Tags.SenderCompID);

        LoggerHelper.LogDebug(this, "Test request received from target [{0}] TestRequestID [{1}] sender [{2}]", target, message.TestReqID.Obj, sender);

        var heartbeat = new Heartbeat {TestReqID = new TestReqID(message.TestReqID.Obj)};

        if (target == TargetExecutor || sender == TargetExecutor)
        {
            _fixExecutor.Send(heartbeat);
        }
        else if (target == TargetMarketData || sender == TargetMarketData)
        {
            _fixMarketData.Send(heartbeat);
        }
        else
        {
            throw new InvalidOperationException($"Unsupported CompId in message [{target}] / [{sender}]");
        }
    }

    /// <summary>
    /// Replies to a resend request without resending anything: it sends a SequenceReset with
    /// GapFillFlag false and NewSeqNo equal to the session's next outgoing number. Only the sender
    /// is compared, and unmatched requests are ignored silently.
    /// </summary>
    private void ProcessMessageResendRequest(ResendRequest message)
    {
        var target = message.Header.GetField(Tags.TargetCompID);
        var sender = message.Header.GetField(Tags.SenderCompID);

        LoggerHelper.LogWarn(this, "Resend request received from target [{0}] sender [{1}] BeginSeqNum[{2}] EndSeqNum[{3}]", target, sender, message.BeginSeqNo.Obj, message.EndSeqNo.Obj);

        if (sender == TargetExecutor)
        {
            _fixExecutor.Send(new SequenceReset(new NewSeqNo((ulong) _fixExecutor.NextMsgSeqNum)) {GapFillFlag = new GapFillFlag(false)});
        }
        else if (sender == TargetMarketData)
        {
            _fixMarketData.Send(new SequenceReset(new NewSeqNo((ulong) _fixMarketData.NextMsgSeqNum)) {GapFillFlag = new GapFillFlag(false)});
        }
    }

    /// <summary>
    /// Logged at error level only; the session's sequence numbers are not changed here.
    /// </summary>
    private void ProcessMessageSequenceReset(SequenceReset message)
    {
        var target = message.Header.GetField(Tags.TargetCompID);
        var sender = message.Header.GetField(Tags.SenderCompID);

        LoggerHelper.LogError(this, "Sequence reset received from target [{0}] sender [{1}] NewSeqNum[{2}] GapFillFlag[{3}]", target, sender, message.NewSeqNo.Obj, message.IsSetGapFillFlag() && message.GapFillFlag.Obj);
    }

    /// <summary>
    /// Collects whichever reference fields are set into a single log line; nothing else is done
    /// with the reject.
    /// </summary>
    private void ProcessMessageReject(Reject message)
    {
        var target = message.Header.GetField(Tags.TargetCompID);
        var sender = message.Header.GetField(Tags.SenderCompID);

        var sb = new StringBuilder();
        if (message.IsSetRefSeqNum())
            sb.AppendFormat("RefSeqNum : {0} ", message.RefSeqNum.Obj);

        if (message.IsSetRefTagID())
            sb.AppendFormat("RefTagID : {0} ", message.RefTagID.Obj);

        if (message.IsSetRefMsgType())
            sb.AppendFormat("RefMsgType : {0} ", message.RefMsgType.Obj);

        if (message.IsSetSessionRejectReason())
            sb.AppendFormat("SessionRejectReason : {0} ", message.SessionRejectReason.Obj);

        if (message.IsSetText())
            sb.AppendFormat("Reason : {0}", message.Text.Obj);

        LoggerHelper.LogError(this, "Message Rejected recevied from target [{0}] target [{1}] Header: [{2}]", target, sender, sb);
    }

    private void ProcessMessageMarketDataRequestReject(MarketDataRequestReject message)
    {
        // A missing reject reason is shown as a space character, and missing text as an empty
        // string.
        LoggerHelper.LogWarn(this, "MarketDataRequestReject. MDReqID[{0}] Reason[{1}] Text[{2}]", message.MDReqID.Obj, message.IsSetMDReqRejReason() ? message.MDReqRejReason.Obj : ' ', message.IsSetText() ? message.Text.Obj : string.Empty);
    }

    /// <summary>
    /// Only Obveno, Quik and Exante handle SecurityList messages; for the other types they are
    /// dropped.
    /// </summary>
    private void ProcessMessageSecurityList(SecurityList message)
    {
        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Quik:
                _processEsecurityListObvenoQuik(message);
                break;

            case FixConnecionType.Exante:
                _processSecurityListExante(message);
                break;
        }
    }

    /// <summary>
    /// Completes a pending search once its handled count equals the expected total. With a total of
    /// 3, the first two calls return and the third removes the entry and raises the result.
    /// fullMatchIsRequired is passed to FilterResults as groupByCode, and strict is always false.
    /// </summary>
    private void OnMarketDataRequestUnsubscribeDone(PendingSearch fsr, int securityCount, bool securityIsSuccessfullyReceived, bool fullMatchIsRequired)
    {
        if (fsr.GetHandledCount() != securityCount)
            return;

        _securityFilterRequests.Remove(fsr.GetId());

        RaiseSearchSecuritiesResult(fsr.GetFilter(), null, fsr.FilterResults(securityIsSuccessfullyReceived, false, fullMatchIsRequired));
    }

    /// <summary>
    /// Applies a full snapshot. The security comes from the instrument key, or else from the
    /// MDReqID map; if it is still unknown, the message is logged and dropped.
    /// </summary>
    private void ProcessMessageMarketDataSnapShotFullRefresh(MarketDataSnapshotFullRefresh message)
    {
        var security = GetSecurity(message.GetSnapshotInstrumentKey());

        if (security == null)
        {
            if (message.IsSetMDReqID())
                security = _subscription.TryGetValue(message.MDReqID.Obj);
        }

        if (security == null)
        {
            LoggerHelper.LogError(this, "ProcessMessageMarketDataSnapShotFullRefresh SecurityNotFound [{0}]", message);
            return;
        }

        // Every entry of the message is pushed to the provider between Connect and Disconnect.
        _provider.Connect();

        var repeating = message.NoMDEntries.Obj;
        var changed = false;

        // QuickFix repeating groups are 1-based, so the loop runs from 1 to NoMDEntries inclusive.
        for (var i = 1; i <= repeating; i++)
        {
            var entry = (MarketDataSnapshotFullRefresh.NoMDEntriesGroup) message.GetGroup(i, Tags.NoMDEntries);

            var time = entry.GetIncrementalEntryTime();
            // Entries without their own time take the message's SendingTime.
            if (time == DateTime.MinValue)
                time = message.Header.GetDateTime(Tags.SendingTime);

            var exchange = entry.IsSetMDMkt() ? entry.MDMkt.Obj : null;

            var entryType = entry.MDEntryType.Obj;
            switch (entryType)
            {
                case MDEntryType.BID:
                case MDEntryType.OFFER:
                    {
                        // A snapshot always passes true as the seventh argument, whereas the
                        // incremental path reads that value from each entry.
                        var dataType = entry.GetIncrementalDataType();
                        var position = entry.GetIncrementalPositionNo();
                        // Prices are scaled by the security's PriceMultiplier. With a Cts
                        // multiplier of 0.01, a raw 12345 becomes 123.45.
                        var price = entry.GetIncrementalPrice() * security.PriceMultiplier;
                        var size = entry.GetIncrementalSize();

                        _provider.RaiseMarketDataUpdate(security,
                            time,
                            position,
                            price,
                            size,
                            dataType,
                            true,
                            exchange);
                    }
                    break;

                case MDEntryType.TRADE:
                case MDEntryType.OPENING_PRICE:
                    {
                        // Only Quik fills the open-interest argument, taking the entry's optional
                        // price or else the security's current OpenInterest; the other types pass
                        // zero.
                        var volumeOpenInterest = ConnecionType == FixConnecionType.Quik
                                                     ? entry.GetIncrementalOptionalPrice() ?? security.OpenInterest
                                                     : decimal.Zero;
                        var price = entry.MDEntryPx.Obj * security.PriceMultiplier;
                        var direction = _UpdateDirection(security, entry.GetIncrementalTradeDirection(), price);

                        ProcessTick(security,
                            entry.GetIncrementalQuoteEntryId(),
                            time,
                            direction,
                            price,
                            entry.MDEntrySize.Obj,
                            exchange,
                            volumeOpenInterest);
                    }
                    break;

                // Session low and high are stored unscaled, and only an actual change sets
                // changed. OPEN_INTEREST updates the security without setting changed.
                case MDEntryType.SESSION_LOW_OFFER:
                    if (security.MinPrice != entry.MDEntryPx.Obj)
                    {
                        security.MinPrice = entry.MDEntryPx.Obj;
                        changed = true;
                    }

                    break;

                case MDEntryType.SESSION_HIGH_BID:
                    if (security.MaxPrice != entry.MDEntryPx.Obj)
                    {
                        security.MaxPrice = entry.MDEntryPx.Obj;
                        changed = true;
                    }

                    break;

                case MDEntryType.OPEN_INTEREST:
                    security.OpenInterest = entry.MDEntryPx.Obj;
                    break;
            }
        }

        _provider.Disconnect();

        // At most one SecurityChanged is raised per message, however many entries changed.
        if (changed)
            RaiseSecurityChanged(security);
    }

    /// <summary>
    /// Applies incremental updates; unlike the snapshot, the security can also be found per entry.
    /// </summary>
    private void ProcessMessageMarketDataIncrementalRefresh(MarketDataIncrementalRefresh message)
    {
        // MDReqID takes priority. If it is set but not found, the header symbol is not tried, and
        // the per-entry lookup below decides.
        var security = message.IsSetMDReqID() ? _subscription.TryGetValue(message.MDReqID.Obj) : message.IsSetField(Tags.Symbol) ? GetSecurity(message.GetIncrementalInstrumentKey()) : null;

        _provider.Connect();

        var repeating = message.NoMDEntries.Obj;
        var changed = false;

        for (var i = 1; i <= repeating; i++)
        {
            var entry = (MarketDataIncrementalRefresh.NoMDEntriesGroup) message.GetGroup(i, Tags.NoMDEntries);
            
            // The first entry that resolves fixes the security for all later entries of the
            // message.
            if (security == null)
                security = GetSecurity(entry.GetIncrementalEntryKey());

            // Entries with no resolvable security are logged and skipped; the rest of the message
            // is still processed.
            if (security == null)
            {
                LoggerHelper.LogError(this, "ProcessMessageMarketDataIncrementalRefresh SecurityNotFound NoMDEntries#[{0}] /// [{1}]", i, message);
                continue;
            }
            
            var time = entry.GetIncrementalEntryTime();
            if (time == DateTime.MinValue)
                time = message.Header.GetDateTime(Tags.SendingTime);

            var exchange = entry.IsSetMDMkt() ? entry.MDMkt.Obj : null;

            var entryType = entry.MDEntryType.Obj;
            switch (entryType)
            {
                case MDEntryType.BID:
                case MDEntryType.OFFER:
                    {
                        var isInside = entry.GetIncrementalIsNew();
                        var dataType = entry.GetIncrementalDataType();
                        var position = entry.GetIncrementalPositionNo();
                        var price = entry.GetIncrementalPrice() * security.PriceMultiplier;
                        var size = entry.GetIncrementalSize();

                        _provider.RaiseMarketDataUpdate(security,
                            time,
                            position,
                            price,
                            size,
                            dataType,
                            isInside,
                            exchange);
                    }
                    break;

                case MDEntryType.TRADE:
                case MDEntryType.OPENING_PRICE:
                    {
                        var volumeOpenInterest = ConnecionType == FixConnecionType.Quik
                                                     ? entry.GetIncrementalOptionalPrice() ?? security.OpenInterest
                                                     : decimal.Zero;

                        var price = entry.MDEntryPx.Obj * security.PriceMultiplier;
                        var direction = _UpdateDirection(security, entry.GetIncrementalTradeDirection(), price);

                        ProcessTick(security,
                            entry.GetIncrementalQuoteEntryId(),
                            time,
                            direction,
                            price,
                            entry.MDEntrySize.Obj,
                            exchange,
                            volumeOpenInterest);
                    }
                    break;

                case MDEntryType.SESSION_LOW_OFFER:
                    if (security.MinPrice != entry.MDEntryPx.Obj)
                    {
                        security.MinPrice = entry.MDEntryPx.Obj;
                        changed = true;
                    }

                    break;

                case MDEntryType.SESSION_HIGH_BID:
                    if (security.MaxPrice != entry.MDEntryPx.Obj)
                    {
                        security.MaxPrice = entry.MDEntryPx.Obj;
                        changed = true;
                    }

                    break;

                case MDEntryType.OPEN_INTEREST:
                    security.OpenInterest = entry.MDEntryPx.Obj;
                    break;
            }
        }

        _provider.Disconnect();

        if (changed)
            RaiseSecurityChanged(security);
    }

    /// <summary>
    /// Keeps a direction the server reported. Otherwise it compares the price with the book: with
    /// bid 100 and ask 101, a trade at 101 is Buy, at 100 is Sell, and at 100.5 stays Unknown. When
    /// bid equals ask and the price equals both, Sell wins because it is tested last.
    /// </summary>
    private static TradeDirection _UpdateDirection(Security security, TradeDirection direction, decimal price)
    {
        if (direction != TradeDirection.Unknown) return direction;

        if (price >= security.BestAskPrice)
            direction = TradeDirection.Buy;
            
        if (price <= security.BestBidPrice)
            direction = TradeDirection.Sell;

        return direction;
    }

    /// <summary>
    /// Works in two stages: a per-type filter that may handle or drop the report, then a generic
    /// switch on ExecType. A report that passes the first stage can be handled twice, for example
    /// an order update in stage one and a trade in stage two.
    /// </summary>
    private void ProcessMessageExecutionReport(ExecutionReport message)
    {
        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Quik:
                // For OBVENO and QUIK, a rejected stop or stop-limit is reported as an execution
                // error (isExec true) and skips the generic reject path below.
                if (message.ExecType.Obj == ExecType.REJECTED && message.IsSetOrdType())
                {
                    var type = message.ToOrderTypeFromFix();

                    if (type == OrderTypes.Stop || type == OrderTypes.StopLimit)
                    {
                        _processOrderReject(message, true);
                        return;
                    }
                }
                break;

            // Cts reports carrying ExecTransType are dropped entirely. A TRADE first updates the
            // order, and reaches the trade stage only when both LastPx and LastQty are set.
            case FixConnecionType.Cts:
                if (message.IsSetField(Tags.ExecTransType))
                    return;

                if (message.ExecType.Obj == ExecType.TRADE)
                {
                    _processOrder(message, message.GetClientOrderNumber());

                    if (!message.IsSetLastPx() || !message.IsSetLastQty())
                        return;
                }

                break;

            case FixConnecionType.TradingTechnologies:
                // TradingTechnologies rejects with custom tag 16728 equal to 0 are dropped. A FILL
                // is recorded as a trade here and then marks the order done in the generic stage.
                if (message.ExecType.Obj == ExecType.REJECTED &&
                    message.IsSetField(16728) &&
                    message.GetInt(16728) == 0)
                    return;

                if (message.ExecType.Obj == ExecType.FILL)
                    _processMyTrade(message);
                break;

            case FixConnecionType.Exante:

                // Exante ORDER_STATUS reports with OrdRejReason 5 are dropped.
                if (message.ExecType.Obj == ExecType.ORDER_STATUS
                    && message.IsSetOrdRejReason()
                    && message.OrdRejReason.Obj == 5)
                    return;

                // An Exante NEW report with OrigClOrdID marks the order with that original id
                // Done; a non-numeric id becomes 0.
                if (message.ExecType.Obj == ExecType.NEW && message.IsSetOrigClOrdID())
                {
                    var origClOrdId = message.OrigClOrdID.Obj.ToInt64Invariant(NumberStyles.Integer);

                    ProcessOrder(origClOrdId.GetValueOrDefault(), message, (_, order) => order.State = OrderStates.Done);
                }

                // An Exante TRADE updates the order now and schedules a portfolio refresh one
                // second later; the generic stage then records the trade.
                if (message.ExecType.Obj == ExecType.TRADE)
                {
                    _processOrder(message, message.GetClientOrderNumber());

                    _is_Fill = true;
                    _tfillReportTimer.Period = TimeSpan.FromSeconds(1);
                    _tfillReportTimer.Reset();
                }
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }

        switch (message.ExecType.Obj)
        {
            case ExecType.NEW:
            case ExecType.FILL:
            case ExecType.PENDING_NEW:
            case ExecType.RESTATED:
            case ExecType.ORDER_STATUS:
            {
                _processOrder(message, message.GetClientOrderNumber());
                break;
            }

            case ExecType.CANCELED:
            {
                // Cancels look the order up by OrigClOrdID when it is present, because the
                // report's ClOrdID belongs to the cancel request.
                _processOrder(message, message.GetOrigOrClientOrderNumber());
                break;
            }

            case ExecType.REPLACED:
            {
                _processOrderReplace(message);
                break;
            }

            case ExecType.REJECTED:
            {
                _processOrderReject(message, false);
                break;
            }

            case ExecType.TRADE:
            {
                _processMyTrade(message);
                break;
            }
        }
    }

    /// <summary>
    /// Updates the order with this client order number through the base ProcessOrder. When the base
    /// passes update=true, all order fields are copied from the report; otherwise only the id,
    /// time, type and quantities change.
    /// </summary>
    private void _processOrder(ExecutionReport message, long orderId)
    {
        // Reports without Account fall back to PortfolioName.
        var account = message.IsSetAccount() ? message.Account.Obj : PortfolioName;
        var symbol = message.GetInstrumentKey();

        ProcessOrder(account,
            symbol,
            orderId,
            message,
            (msg, update, order) =>
            {
                if (update)
                {
                    order.Type = msg.ToOrderTypeFromFix();
                    order.Direction = msg.GetDirection();
                    order.Price = msg.GetOrderPrice() * order.Security.PriceMultiplier;
                    order.QuantityToFill = msg.GetOrderQuantity();
                    order.TriggerPrice = msg.GetStopPrice() * order.Security.PriceMultiplier;
                    order.ExpiryDate = msg.GetExpiryDate();
                    order.Comment = msg.GetText();
                    // Only Obveno reads the OCO group back from ComplianceID, matching where the
                    // Obveno order builders put it.
                    if (ConnecionType == FixConnecionType.Obveno && msg.IsSetComplianceID())
                        order.OCOGroup = msg.ComplianceID.Obj;
                }

                order.Id = msg.GetOrderId();
                order.Time = msg.GetTransactTimeOrDefault(order.Time);

                // A stop order whose report now shows a non-stop type takes that type, for example
                // after the stop has triggered into a limit order.
                if (order.Type == OrderTypes.Stop ||
                    order.Type == OrderTypes.StopLimit)
                {
                    var type = msg.ToOrderTypeFromFix();
                    if (type is not (OrderTypes.Stop or OrderTypes.StopLimit))
                        order.Type = type;
                }

                // Leaves quantity may be missing; each branch below keeps or derives Unfilled when
                // it is null.
                var remainingQuantity = msg.GetLeavesQuantity(false);

                switch (msg.ExecType.Obj)
                {
                    case ExecType.NEW:
                    case ExecType.REPLACED:
                    case ExecType.PENDING_NEW:
                    case ExecType.RESTATED:
                    {
                        order.State = OrderStates.Active;
                        // Active states use LeavesQty, or QuantityToFill when LeavesQty is absent.
                        order.Unfilled = remainingQuantity ?? order.QuantityToFill;
                        break;
                    }

                    case ExecType.FILL:
                    case ExecType.CANCELED:
                    {
                        order.State = OrderStates.Done;
                        if (remainingQuantity.HasValue)
                            order.Unfilled = remainingQuantity.Value;

                        break;
                    }

                    case ExecType.TRADE:
                    case ExecType.ORDER_STATUS:
                    {
                        if (remainingQuantity.HasValue)
                            order.Unfilled = remainingQuantity.Value;

                        // TRADE and ORDER_STATUS decide the state from Unfilled: leaves 0 gives
                        // Done, leaves 3 gives Active, and without LeavesQty the previous Unfilled
                        // decides.
                        order.State = order.Unfilled == decimal.Zero ? OrderStates.Done : OrderStates.Active;
                        break;
                    }
                }
            });
    }

    /// <summary>
    /// Reports an order error against OrigClOrdID or ClOrdID with the report's text. isExec is true
    /// only for Obveno/Quik stop rejects.
    /// </summary>
    private void _processOrderReject(ExecutionReport message, bool isExec)
    {
        var orderId = message.GetOrigOrClientOrderNumber();
        var reason = message.GetText();
        ProcessOrderError(orderId, reason, isExec);
    }

    /// <summary>
    /// Records a fill under the client order number and ExecID. The price is scaled by the order
    /// security's PriceMultiplier, and commission is copied when present.
    /// </summary>
    private void _processMyTrade(ExecutionReport message)
    {
        var orderId = message.GetClientOrderNumber();
        var execId = message.GetExecId();

        ProcessMyTrade(orderId,
            execId,
            message,
            (msg, trade) =>
            {
                trade.Time = msg.GetTransactTimeOrDefault(trade.Time);
                trade.Price = msg.GetLastPrice() * trade.Order.Security.PriceMultiplier;
                trade.Volume = msg.GetLastQuantity();

                if (message.IsSetCommission())
                    trade.Commission = message.Commission.Obj;
            });
    }

    /// <summary>
    /// A replace ends the old order and continues under the new ClOrdID. Both ids parse as
    /// integers, and a non-numeric id becomes 0.
    /// </summary>
    private void _processOrderReplace(ExecutionReport message)
    {
        var origId = message.OrigClOrdID.Obj.ToInt64Invariant(NumberStyles.Integer).GetValueOrDefault();
        var orderId = message.ClOrdID.Obj.ToInt64Invariant(NumberStyles.Integer).GetValueOrDefault();

        // The original order is closed first, so a replace never leaves two active orders for one
        // chain.
        ProcessOrder(origId, message, (_, order) => { order.State = OrderStates.Done; });
        _processOrder(message, orderId);
    }

    /// <summary>
    /// A rejected cancel or replace is reported as an order error on the original order number with
    /// the reject text.
    /// </summary>
    private void ProcessMessageOrderCancelReject(OrderCancelReject message)
    {
        var orderId = message.GetOrigOrderNumber();
        var reason = message.GetRejectText();

        ProcessOrderError(orderId, reason);
    }

    /// <summary>
    /// Lists the portfolios that can trade the security; only Quik filters them.
    /// </summary>
    protected override IEnumerable<Portfolio> OnGetPortfolios(Security security)
    {
        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Cts:
            case FixConnecionType.TradingTechnologies:
            case FixConnecionType.Exante:
                return base.Portfolios;

            case FixConnecionType.Quik:
                return base.Portfolios.Where(p =>
                {
                    // For Quik, securities on MOEX, SPBEX or EXBT accept only RUB portfolios, and
                    // every security needs a DepoName containing its exchange. DepoName gains
                    // exchange codes from position reports, so a portfolio reported with exchange
                    // X matches X securities.
                    if (security.Exchange == Constants.ExchangeMoex ||
                        security.Exchange == Constants.ExchangeSpbex ||
                        security.Exchange == Constants.ExchangeExbt)
                    {
                        if (p.Currency != Currencies.RUB)
                            return false;
                    }

                    return p.DepoName is not null && p.DepoName.Contains(security.Exchange);
                }).ToArray();

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }
    }

    /// <summary>
    /// Builds the NewOrderSingle for the type and sends it on the executor session. Quik shares the
    /// Obveno builder, which applies Quik price rules internally.
    /// </summary>
    protected override void OnRegisterOrder(Order order)
    {
        QuickFix.FIX44.NewOrderSingle message;

        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
                message = _registerOrderObveno(order);
                break;

            case FixConnecionType.Quik:
                message = _registerOrderObveno(order);
                break;

            case FixConnecionType.Cts:
                message = _registerOrderCts(order);
                break;

            case FixConnecionType.TradingTechnologies:
                message = _registerOrderTradingTechnologies(order);
                break;

            case FixConnecionType.Exante:
                message = _registerOrderExante(order);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }

        _fixExecutor.Send(message);
    }

    /// <summary>
    /// Sends an OrderCancelReplaceRequest when the type's builder returns one; a null result falls
    /// back to base.OnModifyOrder. Among these builders only the Quik one can return null.
    /// </summary>
    protected override void OnModifyOrder(Order order, Order neworder)
    {
        switch (ConnecionType)
        {
            case FixConnecionType.Quik:
            {
                var m = _modifyOrderQuik(order, neworder);
                if (m is not null)
                    _fixExecutor.Send(m);
                else
                    base.OnModifyOrder(order, neworder);
            }
                return;

            case FixConnecionType.Obveno:
            {
                var m = _modifyOrderObveno(order, neworder);
                if (m is not null)
                    _fixExecutor.Send(m);
                else
                    base.OnModifyOrder(order, neworder);
            }
                return;

            case FixConnecionType.Cts:
            {
                var m = _modifyOrderCts(order, neworder);
                if (m is not null)
                    _fixExecutor.Send(m);
                else
                    base.OnModifyOrder(order, neworder);
            }
                return;

            case FixConnecionType.TradingTechnologies:
            {
                var m = _modifyOrderTradingTechnologies(order, neworder);
                if (m is not null)
                    _fixExecutor.Send(m);
                else
                    base.OnModifyOrder(order, neworder);
            }
                return;

            case FixConnecionType.Exante:
            {
                var m = _modifyOrderExante(order, neworder);
                if (m is not null)
                    _fixExecutor.Send(m);
                else
                    base.OnModifyOrder(order, neworder);
            }
                return;

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }
    }

    /// <summary>
    /// extId is used only by the Cts and Exante builders as the new ClOrdID; the others draw a
    /// fresh id from IdGenerator.
    /// </summary>
    protected override void OnCancelOrder(Order order, long extId)
    {
        QuickFix.FIX44.OrderCancelRequest message;

        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
                message = _cancelOrderObveno(order);
                break;

            case FixConnecionType.Quik:
                message = _cancelOrderQuik(order);
                break;

            case FixConnecionType.Cts:
                message = _cancelOrderCts(order, extId);
                break;

            case FixConnecionType.TradingTechnologies:
                message = _cancelOrderTradingTechnologies(order);
                break;

            case FixConnecionType.Exante:
                message = _cancelOrderExante(order, extId);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }

        _fixExecutor.Send(message);
    }

    #endregion

    #region Obveno & Quik

    public override string ToString()
    {
        return ConnecionType.ToString();
    }

    public string QuikPath { get; set; }
    public string QuikLogin { get; set; }
    public string QuikPassword { get; set; }

    public int QuikSafeSpreadForStopOrder { get; set; }
    public SafeSpreadValueTypes QuikSafeSpreadForStopOrderType { get; set; }

    /// <summary>
    /// Read by ProcessMessagePositionReport: portfolio reports with a different T+ limit are
    /// skipped while this is set.
    /// </summary>
    public TPlusLimits? TPlusLimit
    {
        get => _tPlusLimit;
        set => _tPlusLimit = value;
    }

    public FuturesAveragePriceTypes QuikFuturesAveragePriceType { get; set; }
    public FuturesOpenedPnlTypes QuikFuturesOpenedPnlType { get; set; }
    public bool QuikUseAtomicReregister { get; set; }

    /// <summary>
    /// When false, the Quik security list request after logon is not sent.
    /// </summary>
    public bool QuikSearchAllSecurities
    {
        get => _quikSearchAllSecurities;
        set => _quikSearchAllSecurities = value;
    }

    /// <summary>
    /// Obveno defaults: OCO supported, American markets on, Russian off, one session, fixed
    /// executor target.
    /// </summary>
    private void _resetObveno()
    {
        _supportOCO = true;
        _supportRussian = false;
        _supportAmericanFutures = true;
        _supportAmericanStocks = true;

        TargetExecutor = "SERVER";
        UseMarketDataConnection = false;
    }

    /// <summary>
    /// Quik defaults: Russian market only, no OCO, one session, fixed executor target.
    /// </summary>
    private void _resetQuik()
    {
        _supportOCO = false;
        _supportRussian = true;
        _supportAmericanFutures = false;
        _supportAmericanStocks = false;

        TargetExecutor = "INET";
        UseMarketDataConnection = false;
    }

    /// <summary>
    /// Starts the Quik helper when QuikPath points to an existing file and the helper executable
    /// sits in the application base directory; either check failing returns without error.
    /// </summary>
    private void _off_AutostartQuikWithObveno()
    {
        if (string.IsNullOrEmpty(QuikPath) || !File.Exists(QuikPath))
            return;

        LoggerHelper.LogInfo(this, "Starting quik");

        var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "05f3239403381695285b6caf3b620313.dll");
        if (!File.Exists(source))
        {
            LoggerHelper.LogWarn(this, "Plugin not found!");
            return;
        }

        var startInfo = new ProcessStartInfo(source);
        // Four positional arguments: data path, Quik path, Quik login, Quik password. Null values
        // are passed as empty strings.
        startInfo.ArgumentList.Add(DataPath ?? string.Empty);
        startInfo.ArgumentList.Add(QuikPath);
        startInfo.ArgumentList.Add(QuikLogin ?? string.Empty);
        startInfo.ArgumentList.Add(QuikPassword ?? string.Empty);

        _process = new Process
        {
            StartInfo = startInfo
        };

        // The process is kept in _process. The wait for input idle lasts up to 60 seconds and is
        // skipped if the process has already exited.
        _process.Start();
        if (!_process.HasExited)
            _process.WaitForInputIdle(60_000);
    }

    /// <summary>
    /// First follow-up after the executor Logon: only Quik sends a request here, the security list
    /// when QuikSearchAllSecurities is on.
    /// </summary>
    private void _processExecutorAcknowledge()
    {
        switch (ConnecionType)
        {
            case FixConnecionType.Quik:
                _sendSecurityListRequestQuik();
                break;
            
            case FixConnecionType.Obveno:
            case FixConnecionType.Cts:
            case FixConnecionType.TradingTechnologies:
            case FixConnecionType.Exante:
                break;
            
            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }
    }

    /// <summary>
    /// Second follow-up: each type's way of asking for positions. Cts sends nothing.
    /// </summary>
    private void _processExecutorPositions()
    {
        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Quik:
                _sendPositionsMassRequest();
                break;

            case FixConnecionType.TradingTechnologies:
                _sendRequestForPositionsTT();
                break;

            case FixConnecionType.Exante:
                _requestPortfoliosExante();
                break;
            
            case FixConnecionType.Cts:
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }
    }

    /// <summary>
    /// Third follow-up: each type's order status request. Cts sends nothing.
    /// </summary>
    private void _processExecutorOrders()
    {
        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Quik:
                _sendOrderStatusMassRequest();
                break;

            case FixConnecionType.TradingTechnologies:
                _sendOrderStatusRequestTT();
                break;

            case FixConnecionType.Exante:
                _requestOrderStatusExante();
                break;
            
            case FixConnecionType.Cts:
                break;
            
            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }
    }

    /// <summary>
    /// Builds a core News item from OrigTime and Headline, with optional URL and text lines joined
    /// by new lines. Urgency 'A' maps to Important, 'R' to Secondary, and other values leave Type
    /// unset.
    /// </summary>
    private void ProcessMessageNews(QuickFix.FIX44.News message)
    {
        var news = new OBVENO.DataFeedsCore.News
        {
            Time = message.OrigTime.Obj,
            Title = message.Headline.Obj
        };

        if (message.IsSetURLLink())
            news.Source = message.URLLink.Obj;

        if (message.IsSetLinesOfText())
        {
            var lines = new StringBuilder();
            for (var i = 1; i <= message.LinesOfText.Obj; ++i)
            {
                var g = (QuickFix.FIX44.News.LinesOfTextGroup) message.GetGroup(i, Tags.LinesOfText);
                lines.AppendLine(g.Text.Obj);
            }

            news.Text = lines.ToString();
        }

        if (message.IsSetUrgency())
        {
            switch (message.Urgency.Obj)
            {
                case 'A':
                    news.Type = NewsType.Important;
                    break;

                case 'R':
                    news.Type = NewsType.Secondary;
                    break;
                }
        }

        LoggerHelper.LogInfo(this, "Message News: {0}", news);

        RaiseNews(news);
    }


    /// <summary>
    /// Handles one SecurityDefinition of a Cts or TradingTechnologies search. Each message is one
    /// instrument, and the search completes when the handled count reaches the total the message
    /// announces.
    /// </summary>
    private void ProcessMessageSecurityDefinition(SecurityDefinition message)
    {
        if (!_securityFilterRequests.TryGetValue(message.SecurityReqID.Obj, out var fsr))
        {
            LoggerHelper.LogError(this, "Request not found {0}", message);
            return;
        }

        var responseTotalCount = message.GetDefinitionIntValue();
        // A total of 0 raises an error result with the server's SecurityDesc text.
        if (responseTotalCount == 0)
        {
            RaiseSearchSecuritiesResult(
                    fsr.GetFilter(),
                    new Exception(message.SecurityDesc.Obj),
                    Enumerable.Empty<Security>()
                );

            return;
        }

        // Counted before the type-specific check, so definitions filtered out below still count
        // toward the total.
        fsr.SetHandledCount(fsr.GetHandledCount() + 1);

        Security security;

        switch (ConnecionType)
        {
            case FixConnecionType.Cts:
                security = ProcessSecurityListCts(fsr, message);
                break;

            case FixConnecionType.TradingTechnologies:
                security = ProcessSecurityListTt(fsr, message);
                break;

            default:
                // Other connection types throw, since only Cts and TradingTechnologies searches
                // are answered with definitions.
                throw new ArgumentOutOfRangeException();
        }

        if (security is not null)
            fsr.GetSecurities().Add(security);

        // Cts asks for per-code grouping, which keeps only the earliest expiry among securities
        // that share a Code.
        OnMarketDataRequestUnsubscribeDone(fsr, responseTotalCount, true, ConnecionType == FixConnecionType.Cts);
    }

    /// <summary>
    /// A PositionReport with no usable symbol updates a portfolio; with a symbol it updates that
    /// position.
    /// </summary>
    private void ProcessMessagePositionReport(PositionReport message)
    {
        // Missing, blank or "[NONE]" symbols mark a portfolio-level report.
        var securityIsNullOrEmpty = !message.IsSetSymbol() || string.IsNullOrWhiteSpace(message.Symbol.Obj) || message.Symbol.Obj.Contains("[NONE]");
        var limit = message.GetTPlusLimit();

        if (securityIsNullOrEmpty)
        {
            // Reports for a T+ limit other than the selected one are ignored; reports without a
            // limit always pass.
            if (limit.HasValue && limit != TPlusLimit)
                return;

            var portfolio = message.Account.Obj;
            var sumAccount = message.Account.Obj;

            // For Quik, a currency other than SUR is appended to the first key. Account "A1" in
            // "USD" gives "A1USD", while the second argument stays "A1".
            if (ConnecionType == FixConnecionType.Quik && message.IsSetCurrency() && !message.Currency.Obj.CompareInvariant("SUR"))
                sumAccount += message.Currency.Obj;

            ProcessPortfolio(sumAccount, portfolio, message,
                (msg, port) =>
                {
                    // The report's exchange is appended to DepoName; OnGetPortfolios later matches
                    // Quik securities by Contains on it.
                    if (message.IsSetSecurityExchange())
                        port.DepoName += message.SecurityExchange.Obj;

                    if (ConnecionType == FixConnecionType.Quik)
                        port.Currency = message.IsSetCurrency() && Enum.TryParse<Currencies>(message.Currency.Obj, true, out var result) ? result : Currencies.RUB;

                    // Maps PosAmtType codes to portfolio fields; unknown codes are ignored.
                    var repeating = message.IsSetNoPosAmt() ? message.NoPosAmt.Obj : 0;
                    for (var i = 1; i <= repeating; i++)
                    {
                        var entry = (PositionReport.NoPosAmtGroup) message.GetGroup(i, Tags.NoPosAmt);
                        var type = entry.PosAmtType.Obj;
                        
                        switch (type)
                        {
                            case "PFMD":
                                port.BlockedMargin = entry.PosAmt.Obj;
                                break;

                            case "CASH":
                                port.Balance = entry.PosAmt.Obj;
                                break;

                            case "CBPL":
                                port.ClosedPnL = entry.PosAmt.Obj;
                                break;

                            case "CRES":
                                port.Commission = entry.PosAmt.Obj;
                                break;

                            case "OPBP":
                                port.BalancePower = entry.PosAmt.Obj;
                                break;

                            case "LEVG":
                                port.Leverage = entry.PosAmt.Obj;
                                break;

                            case "OPYP":
                                port.OpenPnL = entry.PosAmt.Obj;
                                break;
                        }
                    }
                });
            return;
        }

        var symbol = message.GetPositionInstrumentKey();

        // Collects up to four quantities from the NoPositions group and passes them to
        // manager.Update, with the other slots null.
        ProcessPosition(message.Account.Obj, symbol, limit, message,
            (msg, update, manager) =>
            {
                var security = manager.Position.Security;
                var repeating = message.IsSetNoPositions() ? message.NoPositions.Obj : 0;
                decimal? longQntTrade = null;
                decimal? longQntStart = null;
                decimal? shortQntTrade = null;
                decimal? sec = null;
                
                for (var i = 1; i <= repeating; i++)
                {
                    var entry = (PositionReport.NoPositionsGroup) message.GetGroup(i, Tags.NoPositions);
                    var type = entry.PosType.Obj;
                    switch (type)
                    {
                        case "TQPP":
                        {
                            // TQPP and TQQQ are divided by LotSize, while TQOO and SOD are passed
                            // raw. With LotSize 10, a TQPP LongQty of 50 becomes 5.
                            longQntTrade = entry.LongQty.Obj / security.LotSize;
                            break;
                        }

                        case "TQQQ":
                        {
                            sec = entry.LongQty.Obj / security.LotSize;
                            break;
                        }
                        
                        case "TQOO":
                        {
                            shortQntTrade = entry.LongQty.Obj;
                            break;
                        }
                        
                        case "SOD":
                        {
                            longQntStart = entry.LongQty.Obj;
                            break;
                        }
                    }
                }
                
                return manager.Update(longQntTrade, longQntStart, shortQntTrade, null, null, sec, null);
            });
    }

    /// <summary>
    /// Only Quik stocks offer T+ limits, and then every enum value is returned; all other cases
    /// give an empty sequence. A null security throws before the type check.
    /// </summary>
    public IEnumerable<TPlusLimits> GetTPlusLimits(Security security)
    {
        if (security == null)
            throw new ArgumentNullException(nameof(security));

        switch (ConnecionType)
        {
            case FixConnecionType.Obveno:
            case FixConnecionType.Cts:
            case FixConnecionType.TradingTechnologies:
            case FixConnecionType.Exante:
                return Enumerable.Empty<TPlusLimits>();

            case FixConnecionType.Quik:
                return security.Type == SecType.Stock ? Enum.GetValues(typeof(TPlusLimits)).Cast<TPlusLimits>().ToArray() : Enumerable.Empty<TPlusLimits>();
        }

        throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
    }

    /// <summary>
    /// UseStunnel is consulted only when StunnelPath is empty; then it must be true for the
    /// DataPath location to be used.
    /// </summary>
    public bool UseStunnel { get; set; }
    public string StunnelPath { get; set; }

    /// <summary>
    /// Writes both tunnel endpoints, like Address does for the FIX endpoints. The Exante reset sets
    /// the four values separately.
    /// </summary>
    public string StunnelAddress
    {
        get => StunnelExecutorAddress;
        set
        {
            StunnelExecutorAddress = value;
            StunnelMarketDataAddress = value;
        }
    }

    public int StunnelPort
    {
        get => StunnelExecutorPort;
        set
        {
            StunnelExecutorPort = value;
            StunnelMarketDataPort = value;
        }
    }

    public string StunnelExecutorAddress { get; set; }
    public int StunnelExecutorPort { get; set; }
    public string StunnelMarketDataAddress { get; set; }
    public int StunnelMarketDataPort { get; set; }

    /// <summary>
    /// Ensures a stunnel process exists for Cts, Exante or TradingTechnologies. It adopts one
    /// already running from the same executable; otherwise it writes the config and any
    /// certificate, starts a hidden process, and waits up to four seconds.
    /// </summary>
    private void _off_runStunnel()
    {
        if (_process is not null)
            return;

        LoggerHelper.LogInfo(this, "Starting stunnel");

        string path;
        // An empty StunnelPath falls back to DataPath\stunnel and needs UseStunnel. An explicit
        // path gets a subfolder named after the type, for example ...\Cts.
        if (string.IsNullOrEmpty(StunnelPath))
        {
            if (!UseStunnel || string.IsNullOrEmpty(DataPath))
            {
                LoggerHelper.LogError(this, "Path to stunnel not speciefid");
                return;
            }

            path = Path.Combine(DataPath, "stunnel");
        }
        else
            path = Path.Combine(Path.GetFullPath(StunnelPath), ConnecionType.ToString());

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        var fileExe = Path.Combine(path, "stunnel.exe");
        const string fileCfg = "stunnel.conf";

        // The stunnel executable is unpacked from the bundled archive only when it is missing from
        // the folder.
        if (!File.Exists(fileExe))
            Properties.Resources.Stunnel.ExtractZipTo(path);

        // A stunnel already running from this exact executable is adopted instead of starting a
        // second one. Reading MainModule of a process without access rights throws; such a process is skipped.
        _process = Process.GetProcessesByName("stunnel").FirstOrDefault(p =>
        {
            try
            {
                return p.MainModule.FileName == fileExe;
            }
            catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
            {
                return false;
            }
        });

        // An adopted process is kept in _process, so _off_KillStunnel will also kill it.
        if (_process is not null)
        {
            LoggerHelper.LogWarn(this, "Stunnel process already exists, stunnel path {0}", fileExe);
            return;
        }

        string data;

        // Cts fills its template from Address:Port and StunnelAddress:StunnelPort. Exante and
        // TradingTechnologies first write their certificate file, then fill eight values for the
        // market-data and executor pairs.
        switch (ConnecionType)
        {
            case FixConnecionType.Cts:
                data = string.Format(Properties.Resources.stunnel_cts,
                    Address + ":" + Port.ToString(),
                    StunnelAddress + ":" + StunnelPort.ToString());
                break;

            case FixConnecionType.Exante:
                File.WriteAllBytes(Path.Combine(path, "exante_ca.pem"), Properties.Resources.ExanteCertificate);
                data = string.Format(Properties.Resources.stunnel_exante,
                    MarketDataAddress, MarketDataPort, StunnelMarketDataAddress, StunnelMarketDataPort,
                    ExecutorAddress, ExecutorPort, StunnelExecutorAddress, StunnelExecutorPort);
                break;

            case FixConnecionType.TradingTechnologies:
                File.WriteAllBytes(Path.Combine(path, "ttfix.pem"), Properties.Resources.TTFIX);
                data = string.Format(Properties.Resources.stunnel_tt,
                    MarketDataAddress, MarketDataPort, StunnelMarketDataAddress, StunnelMarketDataPort,
                    ExecutorAddress, ExecutorPort, StunnelExecutorAddress, StunnelExecutorPort);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(ConnecionType), ConnecionType, null);
        }

        // The config file is rewritten on every start. The process gets its bare file name as the
        // argument.
        var fc = Path.Combine(path, fileCfg);
        File.WriteAllText(fc, data);
        _process = new Process
        {
            StartInfo = new ProcessStartInfo(fileExe, fileCfg)
            {
                CreateNoWindow = true,
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Hidden
            }
        };
        _process.Start();
        LoggerHelper.LogInfo(this, "started");
        _process.WaitForInputIdle(4000);
        LoggerHelper.LogInfo(this, "Waited for input idle");
    }

    /// <summary>
    /// Kills the tracked process if it is still running and clears the field, so the next connect
    /// starts or adopts one again.
    /// </summary>
    private void _off_KillStunnel()
    {
        if (_process is null)
            return;

        LoggerHelper.LogInfo(this, "Killing Stunnel");
        if (!_process.HasExited)
            _process.Kill();

        _process = null;
    }

    #endregion

    #region FIX connections type

    /// <summary>
    /// Read during the Cts Logon to choose between the demo and live account strings.
    /// </summary>
    public CtsAccountTypes CtsAccountType
    {
        get => _ctsAccountType;
        set => _ctsAccountType = value;
    }

    #region Cts

    /// <summary>
    /// Cts defaults: American futures only, a fixed SenderId and executor target, one session.
    /// OnConnect keeps this SenderId because the Cts case does not copy Login.
    /// </summary>
    private void _resetCts()
    {
        _supportOCO = false;
        _supportRussian = false;
        _supportAmericanFutures = true;
        _supportAmericanStocks = false;

        SenderId = "CTSFIX1";
        TargetExecutor = "COMPFIX-ROUTER";
        UseMarketDataConnection = false;
    }

    /// <summary>
    /// Requests a list of futures definitions. Symbol and exchange are sent only when the filter
    /// has a Code, and SecurityID only when it has an Id.
    /// </summary>
    private void _searchSecuritiesCts(SecurityFilter filter, string id)
    {
        var message = new SecurityDefinitionRequest
        {
            SecurityReqID = new SecurityReqID(id),
            SecurityRequestType = new SecurityRequestType(SecurityRequestType.REQUEST_LIST_SECURITIES),
            SecurityType = new SecurityType("FUT")
        };

        if (!filter.Code.IsNullOrWhiteSpace())
        {
            message.Symbol = new Symbol(filter.Code.NormalizeSymbolCode());
            message.SecurityExchange = new SecurityExchange(filter.GetBaseName());
        }

        if (!filter.Id.IsNullOrWhiteSpace())
        {
            message.SecurityID = new SecurityID(filter.Id);
        }

        // Exchange is cleared on the filter after the PendingSearch stored it, so the later
        // FilterResults call does not drop results by exchange.
        filter.Exchange = null;

        _getMessageSession().Send(message);
    }

    /// <summary>
    /// Subscribes ten levels of bids, offers and opening prices for one futures contract,
    /// identified by code, exchange and SecurityID.
    /// </summary>
    private void _subscribeCts(Security security, string requestId)
    {
        var message = new MarketDataRequest
        {
            MDReqID = new MDReqID(requestId),
            SubscriptionRequestType = new SubscriptionRequestType('7'),
            MarketDepth = new QuickFix.Fields.MarketDepth(10),
            MDUpdateType = new MDUpdateType(8)
        };

        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.BID)});
        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.OFFER)});
        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.OPENING_PRICE)});

        message.AddGroup(new MarketDataRequest.NoRelatedSymGroup
        {
            Symbol = new Symbol(security.Code),
            SecurityExchange = new SecurityExchange(security.Exchange),
            SecurityType = new SecurityType("FUT"),
            SecurityID = new SecurityID(security.SecurityId)
        });

        _getMessageSession().Send(message);
    }

    /// <summary>
    /// Returns the security for one Cts definition, or null when the definition has a
    /// SecuritySubType other than "0".
    /// </summary>
    private Security ProcessSecurityListCts(PendingSearch pendingSearch, SecurityDefinition message)
    {
        Security result = null;

        if (message.IsSetSecuritySubType() && message.SecuritySubType.Obj != "0")
            return null;

        var code = message.GetDefinitionInstrumentKey();

        ProcessSecurity(code, code, pendingSearch, (_, isNew, security) =>
        {
            if (isNew)
            {
                // The filter's type index sets a power-of-ten multiplier: index 2 gives 0.01, so a
                // MinPriceIncrement of 25 becomes a TickSize of 0.25, and later market data prices
                // are scaled by 0.01 as well.
                decimal typeIndex = pendingSearch.GetFilter().GetTypeIndex();
                var multiplier = decimal.One / (decimal) Math.Pow(10, (double) typeIndex);

                security.Code = message.BuildFuturesSymbol();
                security.Exchange = message.SecurityExchange.Obj;
                security.Instrument = message.SecurityDesc.Obj;
                security.Type = message.GetDefinitionSecurityType();
                security.TickSize = message.GetMinPriceIncrement() * multiplier;
                security.TickCost = message.GetSecurityDecimalValue();
                security.PriceMultiplier = multiplier;

                LoggerHelper.LogInfo(this, "Security [{0}] TickSize [{1}] TickCost [{2}]", security.Code, security.TickSize, security.TickCost);
            }

            result = security;
        });

        return result;
    }

    /// <summary>
    /// QtyType 3 updates a portfolio and 4 a position; 1, 2, 5, 6 and 7 are ignored, and any other
    /// value throws.
    /// </summary>
    private void ProcessMessageCollateralReport(CollateralReport message)
    {
        var qtyType = message.QtyType.Obj;

        switch (qtyType)
        {
            case 3:
                _processCollateralPortfolio(message);
                break;

            case 4:
                _processCollateralPosition(message);
                break;

            case 1:
            case 2:
            case 5:
            case 6:
            case 7:
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(message.QtyType), qtyType, "Unsupported QtyType");
        }
    }

    /// <summary>
    /// Balance comes from StartCash and ClosedPnL from TotalNetValue, each only when present.
    /// </summary>
    private void _processCollateralPortfolio(CollateralReport message)
    {
        var account = message.Account.Obj;

        ProcessPortfolio(account, account, message, (_, port) =>
        {
            if (message.IsSetStartCash())
                port.Balance = message.StartCash.Obj;

            if (message.IsSetTotalNetValue())
                port.ClosedPnL = message.TotalNetValue.Obj;
        });
    }

    /// <summary>
    /// Updates the position from custom tags; a report without Quantity leaves the position
    /// unchanged.
    /// </summary>
    private void _processCollateralPosition(CollateralReport message)
    {
        var symbol = message.GetCollateralInstrumentKey();
        var account = message.Account.Obj;

        ProcessPosition(account, symbol, message, (_, update, manager) =>
        {
            if (!message.IsSetQuantity())
                return false;

            var security = manager.Position.Security;
            var volume = message.GetInt(3000) - message.GetInt(3001);
            // Reads the decimal scale of TickSize from byte 2 of the flags word on a little-endian
            // machine. TickSize 0.25m has scale 2, so the factor is 0.01 and a raw tag 3005 of
            // 12345 becomes 123.45. A TickSize written as 0.250m has scale 3.
            var scale = BitConverter.GetBytes(decimal.GetBits(security.TickSize)[3])[2];
            var factor = (decimal) Math.Pow(10, -scale);
            var averagePrice = message.GetDecimal(3005) * factor;
            var totalNetValue = message.GetDecimal(Tags.TotalNetValue);

            return manager.Update(volume, averagePrice, null, totalNetValue, null, null, null);
        });
    }

    /// <summary>
    /// Cancel request for Cts; OrderQty is the order's remaining Unfilled quantity.
    /// </summary>
    private QuickFix.FIX44.OrderCancelRequest _cancelOrderCts(Order order, long extId)
    {
        var message = new QuickFix.FIX44.OrderCancelRequest();
        message.OrigClOrdID = new OrigClOrdID(order.ExtId.ToInvariantString());
        message.OrderID = new OrderID(order.Id);
        // CTS cancels use the supplied extId as ClOrdID; OBVENO, QUIK and TT generate a new one.
        message.ClOrdID = new ClOrdID(extId.ToInvariantString());
        message.Symbol = new Symbol(order.Security.Code);
        message.SecurityExchange = new SecurityExchange(order.Security.Exchange);
        message.SecurityID = new SecurityID(order.Security.SecurityId);
        message.SecurityType = new SecurityType("FUT");
        message.Account = new Account(order.Portfolio.AccountID);
        message.Side = new Side(order.ToFixSide());
        message.TransactTime = new TransactTime(DateTime.UtcNow);
        message.OrderQty = new OrderQty(order.Unfilled);
        return message;
    }

    /// <summary>
    /// NewOrderSingle for Cts. The Quik checks inside never apply, because only the Cts type
    /// reaches this builder.
    /// </summary>
    private QuickFix.FIX44.NewOrderSingle _registerOrderCts(Order order)
    {
        var message = new QuickFix.FIX44.NewOrderSingle();
        message.ClOrdID = new ClOrdID(order.ExtId.ToInvariantString());
        message.Symbol = new Symbol(order.Security.Code);
        message.SecurityExchange = new SecurityExchange(order.Security.Exchange);
        message.SecurityID = new SecurityID(order.Security.SecurityId);
        message.SecurityType = new SecurityType("FUT");
        message.Account = new Account(order.Portfolio.AccountID);
        message.Side = new Side(order.ToFixSide());
        message.TransactTime = new TransactTime(DateTime.UtcNow);
        message.OrdType = new OrdType(order.ToFixOrderType());
        message.OrderQty = new OrderQty(order.QuantityToFill);
        message.TimeInForce = order.ToTimeInForce();

        // Limit sends Price and Stop sends StopPx; StopLimit sends both, Market sends neither, and
        // any other type throws.
        switch (order.Type)
        {
            case OrderTypes.Limit:
                message.Price = new Price(order.GetNormalizedPrice());
                break;

            case OrderTypes.Market:
                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(order.GetNormalizedPrice());
                break;

            case OrderTypes.Stop:
                message.StopPx = new StopPx(order.GetNormalizedTriggerPrice());
                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(order.GetNormalizedPrice());
                break;

            case OrderTypes.StopLimit:
                message.StopPx = new StopPx(order.GetNormalizedTriggerPrice());
                message.Price = new Price(order.GetNormalizedPrice());
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        if (order.HasExpiry())
            message.ExpireDate = order.ToExpireDate();

        message.HandlInst = new HandlInst('1');
        return message;
    }

    /// <summary>
    /// Replace request for Cts. The price fields are chosen by the old order's type but filled from
    /// the new order.
    /// </summary>
    private QuickFix.FIX44.OrderCancelReplaceRequest _modifyOrderCts(Order order, Order newOrder)
    {
        var message = new QuickFix.FIX44.OrderCancelReplaceRequest();
        message.OrigClOrdID = new OrigClOrdID(order.ExtId.ToInvariantString());
        message.OrderID = new OrderID(order.Id);
        message.ClOrdID = new ClOrdID(newOrder.ExtId.ToInvariantString());
        message.Symbol = new Symbol(order.Security.Code);
        message.SecurityExchange = new SecurityExchange(order.Security.Exchange);
        message.SecurityID = new SecurityID(order.Security.SecurityId);
        message.SecurityType = new SecurityType("FUT");
        message.Account = new Account(order.Portfolio.AccountID);
        message.Side = new Side(newOrder.ToFixSide());
        message.TransactTime = new TransactTime(DateTime.UtcNow);
        message.OrdType = new OrdType(newOrder.ToFixOrderType());
        message.OrderQty = new OrderQty(newOrder.QuantityToFill);
        message.TimeInForce = newOrder.ToTimeInForce();

        switch (order.Type)
        {
            case OrderTypes.Limit:
                message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            case OrderTypes.Market:
                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            case OrderTypes.Stop:
                message.StopPx = new StopPx(newOrder.GetNormalizedTriggerPrice());
                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            case OrderTypes.StopLimit:
                message.StopPx = new StopPx(newOrder.GetNormalizedTriggerPrice());
                message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        if (newOrder.HasExpiry())
            message.ExpireDate = newOrder.ToExpireDate();

        message.HandlInst = new HandlInst('1');
        return message;
    }
    #endregion

    #region TradingTechnolodgies

    /// <summary>
    /// TradingTechnologies defaults: two sessions, a 30-second heartbeat, fixed targets, local
    /// endpoints, login and portfolio name. They overwrite any earlier user settings.
    /// </summary>
    private void _resetTradingTechnologies()
    {
        _supportOCO = false;
        _supportRussian = false;
        _supportAmericanFutures = true;

        HeartbeatTimeout = TimeSpan.FromSeconds(30);
        TargetExecutor = "PROD02.CGFIX.FGW";
        TargetMarketData = "MD-FGW";
        UseMarketDataConnection = true;
        Address = "127.0.0.1";
        ExecutorPort = 13630;
        MarketDataPort = 13631;
        Login = "tt_user";
        Password = "<password>";
        PortfolioName = "demo_account";
    }

    /// <summary>
    /// Asks for futures by Code minus its last two characters, so "ABCZ4" is sent as "ABC"; a Code
    /// shorter than two characters makes Substring throw. Custom tag 17000 is always set.
    /// </summary>
    private void _searchSecuritiesTradingTechnologies(SecurityFilter filter, string id)
    {
        var message = new SecurityDefinitionRequest
        {
            SecurityReqID = new SecurityReqID(id),
            SecurityRequestType = new SecurityRequestType(SecurityRequestType.REQUEST_LIST_SECURITIES),
            SecurityType = new SecurityType("FUT"),
            Symbol = new Symbol(filter.Code.Substring(0, filter.Code.Length - 2))
        };
        message.SetField(new StringField(17000, "COMX"));
        _getMessageSession().Send(message);
    }

    /// <summary>
    /// Subscribes bids, offers and trades with MarketDepth 0 on an aggregated book, with
    /// incremental updates.
    /// </summary>
    private void _subscribeTT(Security security, string requestId)
    {
        var message = new MarketDataRequest
        {
            MDReqID = new MDReqID(requestId),
            SubscriptionRequestType = new SubscriptionRequestType(SubscriptionRequestType.SNAPSHOT_PLUS_UPDATES),
            MarketDepth = new QuickFix.Fields.MarketDepth(0),
            MDUpdateType = new MDUpdateType(MDUpdateType.INCREMENTAL_REFRESH),
            AggregatedBook = new AggregatedBook(true)
        };

        message.AddGroup(new MarketDataRequest.NoRelatedSymGroup
        {
            Symbol = new Symbol(security.Code),
            SecurityExchange = new SecurityExchange(security.Exchange),
            SecurityID = new SecurityID(security.SecurityId)
        });
        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.BID)});
        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.OFFER)});
        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.TRADE)});

        _getMessageSession().Send(message);
    }

    /// <summary>
    /// Returns the security for one definition, or null when the filter names an exchange that
    /// differs from the definition's exchange (case-insensitive).
    /// </summary>
    private Security ProcessSecurityListTt(PendingSearch pendingSearch, SecurityDefinition message)
    {
        Security result = null;

        var exchange = !string.IsNullOrEmpty(pendingSearch.GetFilter().Exchange) ? pendingSearch.GetFilter().Exchange.ToLowerInvariant() : null;
        if (!string.IsNullOrEmpty(exchange) && exchange != message.SecurityExchange.Obj.ToLowerInvariant())
            return null;

        var code = message.GetDefinitionInstrumentKey();

        ProcessSecurity(code, code, pendingSearch, (_, isNew, security) =>
        {
            if (isNew)
            {
                var multiplier = decimal.One;
                var tickSize = message.GetDecimal(16552);
                var tickValue = message.GetDecimal(16554);

                security.Code = message.BuildFuturesSymbol();
                security.Exchange = message.SecurityExchange.Obj;
                security.Instrument = message.IsSetSecurityDesc() ? message.SecurityDesc.Obj : message.GetString(10455);
                security.Type = message.GetDefinitionSecurityType();
                security.TickSize = tickSize * multiplier;
                // TickCost is the tick size times the tick value from custom tags 16552 and 16554:
                // 0.25 × 12.5 gives 3.125. The multiplier stays 1, so prices are not scaled.
                security.TickCost = tickSize * tickValue;
                security.PriceMultiplier = multiplier;
            }

            result = security;
        });

        return result;
    }

    /// <summary>
    /// Creates or touches the portfolio named PortfolioName with an empty update, then subscribes
    /// to positions using custom tags 16710 (request id) and 16724.
    /// </summary>
    private void _sendRequestForPositionsTT()
    {
        ProcessPortfolio<QuickFix.FIX44.Message>(PortfolioName, PortfolioName, null, (_, _) => { });

        var id = IdGenerator.GetString();

        var message = new RequestForPositions {SubscriptionRequestType = new SubscriptionRequestType(SubscriptionRequestType.SNAPSHOT_PLUS_UPDATES)};
        message.Header.SetField(new MsgType(MsgType.REQUEST_FOR_POSITIONS));
        message.SetField(new StringField(16710, id));
        message.SetField(new IntField(16724, 0));
        LoggerHelper.LogInfo(this, "Request for positions:[{0}]", id);
        _fixExecutor.Send(message);
    }

    private void _sendOrderStatusRequestTT()
    {
        LoggerHelper.LogInfo(this, "Request for orders");
        _fixExecutor.Send(new OrderStatusRequest());
    }

    /// <summary>
    /// Skips reports whose custom tag 16727 is 0 or whose 16724 is not 0. Otherwise it updates the
    /// PortfolioName position from LastQty (32), LastPx (31) and custom tag 16210, each defaulting
    /// to zero.
    /// </summary>
    private void _processMessagePositionReportTT(PositionReport message)
    {
        if (message.GetInt(16727) == 0)
            return;

        if (message.GetInt(16724) != 0)
            return;

        var security = message.GetPositionInstrumentKey();
        var portfolio = PortfolioName;

        ProcessPosition(portfolio, security, message,
            (msg, update, manager) =>
            {
                var longQty = message.IsSetField(32) ? message.GetInt(32) : 0;
                var longPx = message.IsSetField(31) ? message.GetDecimal(31) : decimal.Zero;
                var opened = message.IsSetField(16210) ? message.GetDecimal(16210) : decimal.Zero;
                return manager.Update(longQty, longPx, null, opened, null, null, null);
            });
    }

    /// <summary>
    /// Cancel request for TradingTechnologies, with a fresh ClOrdID from IdGenerator and the
    /// remaining Unfilled quantity.
    /// </summary>
    private QuickFix.FIX44.OrderCancelRequest _cancelOrderTradingTechnologies(Order order)
    {
        var message = new QuickFix.FIX44.OrderCancelRequest();
        message.OrigClOrdID = new OrigClOrdID(order.ExtId.ToInvariantString());
        message.OrderID = new OrderID(order.Id);
        message.ClOrdID = new ClOrdID(IdGenerator.GetString());
        message.Symbol = new Symbol(order.Security.Code);
        message.SecurityExchange = new SecurityExchange(order.Security.Exchange);
        message.SecurityID = new SecurityID(order.Security.SecurityId);
        message.SecurityType = new SecurityType("FUT");
        message.Account = new Account(order.Portfolio.AccountID);
        message.Side = new Side(order.ToFixSide());
        message.TransactTime = new TransactTime(DateTime.UtcNow);
        message.OrderQty = new OrderQty(order.Unfilled);
        return message;
    }

    /// <summary>
    /// Same fields and price rules as the Cts builder, but without HandlInst.
    /// </summary>
    private QuickFix.FIX44.NewOrderSingle _registerOrderTradingTechnologies(Order order)
    {
        var message = new QuickFix.FIX44.NewOrderSingle();
        message.ClOrdID = new ClOrdID(order.ExtId.ToInvariantString());
        message.Symbol = new Symbol(order.Security.Code);
        message.SecurityExchange = new SecurityExchange(order.Security.Exchange);
        message.SecurityID = new SecurityID(order.Security.SecurityId);
        message.SecurityType = new SecurityType("FUT");
        message.Account = new Account(order.Portfolio.AccountID);
        message.Side = new Side(order.ToFixSide());
        message.TransactTime = new TransactTime(DateTime.UtcNow);
        message.OrdType = new OrdType(order.ToFixOrderType());
        message.OrderQty = new OrderQty(order.QuantityToFill);
        message.TimeInForce = order.ToTimeInForce();

        switch (order.Type)
        {
            case OrderTypes.Limit:
                message.Price = new Price(order.GetNormalizedPrice());
                break;

            case OrderTypes.Market:
                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(order.GetNormalizedPrice());
                break;

            case OrderTypes.Stop:
                message.StopPx = new StopPx(order.GetNormalizedTriggerPrice());
                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(order.GetNormalizedPrice());
                break;

            case OrderTypes.StopLimit:
                message.StopPx = new StopPx(order.GetNormalizedTriggerPrice());
                message.Price = new Price(order.GetNormalizedPrice());
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        if (order.HasExpiry())
            message.ExpireDate = order.ToExpireDate();
        return message;
    }

    /// <summary>
    /// Replace request for TradingTechnologies; the price fields follow the old order's type and
    /// take the new order's values.
    /// </summary>
    private QuickFix.FIX44.OrderCancelReplaceRequest _modifyOrderTradingTechnologies(Order order, Order newOrder)
    {
        var message = new QuickFix.FIX44.OrderCancelReplaceRequest();
        message.OrigClOrdID = new OrigClOrdID(order.ExtId.ToInvariantString());
        message.OrderID = new OrderID(order.Id);
        message.ClOrdID = new ClOrdID(newOrder.ExtId.ToInvariantString());
        message.Symbol = new Symbol(order.Security.Code);
        message.SecurityExchange = new SecurityExchange(order.Security.Exchange);
        message.SecurityID = new SecurityID(order.Security.SecurityId);
        message.SecurityType = new SecurityType("FUT");
        message.Account = new Account(order.Portfolio.AccountID);
        message.Side = new Side(newOrder.ToFixSide());
        message.TransactTime = new TransactTime(DateTime.UtcNow);
        message.OrdType = new OrdType(newOrder.ToFixOrderType());
        message.OrderQty = new OrderQty(newOrder.QuantityToFill);
        message.TimeInForce = newOrder.ToTimeInForce();

        switch (order.Type)
        {
            case OrderTypes.Limit:
                message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            case OrderTypes.Market:
                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            case OrderTypes.Stop:
                message.StopPx = new StopPx(newOrder.GetNormalizedTriggerPrice());
                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            case OrderTypes.StopLimit:
                message.StopPx = new StopPx(newOrder.GetNormalizedTriggerPrice());
                message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        if (newOrder.HasExpiry())
            message.ExpireDate = newOrder.ToExpireDate();

        return message;
    }

    #endregion

    #region Exante

    /// <summary>
    /// Exante defaults: two sessions, a 30-second heartbeat, fixed targets, local FIX and tunnel
    /// endpoints, and a login. It also creates the fill timer with a two-second period and wires
    /// its handler.
    /// </summary>
    private void _resetExante()
    {
        _supportOCO = false;
        _supportRussian = true;
        _supportAmericanFutures = true;
        _supportAmericanStocks = true;

        HeartbeatTimeout = TimeSpan.FromSeconds(30);
        TargetExecutor = "EXANTE";
        TargetMarketData = "EXANTE_QUOTES";
        Login = "TEST_USER01";
        UseMarketDataConnection = true;
        ExecutorAddress = "127.0.0.1";
        ExecutorPort = 8101;
        MarketDataAddress = "127.0.0.1";
        MarketDataPort = 8100;
        StunnelExecutorAddress = "127.0.0.1";
        StunnelExecutorPort = 8101;
        StunnelMarketDataAddress = "127.0.0.1";
        StunnelMarketDataPort = 8100;

        _tfillReportTimer = new ResettableTimer
        {
            Period = TimeSpan.FromSeconds(2)
        };

        _tfillReportTimer.Activated += _tfillReportTimer_Activated;
    }

    /// <summary>
    /// Each activation requests portfolios. After a fill, the first activation (one second later)
    /// clears the flag and re-arms the timer at four seconds, so a fill leads to refreshes at about
    /// one and then five seconds.
    /// </summary>
    void _tfillReportTimer_Activated()
    {
        _requestPortfoliosExante();

        if (_is_Fill is false)
            return;

        _is_Fill = false;

        _tfillReportTimer.Period = TimeSpan.FromSeconds(4);
        _tfillReportTimer.Reset();
    }

    /// <summary>
    /// Builds the Exante symbol: Id when set, otherwise Code, with the last two characters removed
    /// for futures of length four or more ("ABCZ4" becomes "ABC").
    /// </summary>
    private void _searchSecuritiesExante(SecurityFilter filter, string id)
    {
        string symbolId;

        if (filter.Id.IsNullOrEmpty())
        {
            symbolId = filter.Code;

            if (filter.Type == SecType.Future && filter.Code.Length >= 4)
                symbolId = symbolId.Substring(0, filter.Code.Length - 2);
        }
        else
            symbolId = filter.Id;

        // A user code that matches an alias value is mapped back to the server symbol;
        // FirstOrDefault then returns a pair with a null Key when nothing matches, which leaves
        // symbolId unchanged.
        var securityCodeIndex = _securityCodesIndices.FirstOrDefault(x => x.Value.CompareInvariant(symbolId));
        if (!securityCodeIndex.Key.IsNullOrWhiteSpace())
            symbolId = securityCodeIndex.Key;

        var message = new SecurityListRequest
        {
            SecurityReqID = new SecurityReqID(id),
            SecurityListRequestType = new SecurityListRequestType(SecurityListRequestType.SYMBOL),
            Symbol = new Symbol(symbolId)
        };

        // Always sent on the executor session, whatever UseMarketDataConnection says.
        _fixExecutor.Send(message);
    }

    /// <summary>
    /// Subscribes bids, offers and trades with full-refresh updates. It relies on the symbol and
    /// SecurityIDSource stored for this security by _processSecurityListExante.
    /// </summary>
    private void _subscribeExante(Security security, string requestId)
    {
        var message = new MarketDataRequest
        {
            MDReqID = new MDReqID(requestId),
            SubscriptionRequestType = new SubscriptionRequestType(SubscriptionRequestType.SNAPSHOT_PLUS_UPDATES),
            MarketDepth = new QuickFix.Fields.MarketDepth(0),
            MDUpdateType = new MDUpdateType(MDUpdateType.FULL_REFRESH)
        };

        var dictionaryItem = _symbolDictionary.TryGetValue(security);

        message.AddGroup(new MarketDataRequest.NoRelatedSymGroup
        {
            Symbol = new Symbol(dictionaryItem.GetSymbol()),
            SecurityID = new SecurityID(security.SecurityId),
            SecurityIDSource = new SecurityIDSource(dictionaryItem.GetSecurityIdSource())
        });

        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.BID)});
        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.OFFER)});
        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.TRADE)});

        _getMessageSession().Send(message);
    }

    /// <summary>
    /// Sends RequestForPositions with MsgType set explicitly and the request id in custom tag
    /// 20020, the tag the portfolio reject handler reads back.
    /// </summary>
    private void _requestPortfoliosExante()
    {
        var id = IdGenerator.GetString();

        var message = new RequestForPositions();
        message.Header.SetField(new MsgType("AN"));
        message.SetField(new StringField(20020, id));

        LoggerHelper.LogInfo(this, "Request for position for portfolios[{0}]", id);
        _fixExecutor.Send(message);
    }

    /// <summary>
    /// Asks for the status of orders with MassStatusReqType 7 under a new request id.
    /// </summary>
    private void _requestOrderStatusExante()
    {
        var message = new OrderMassStatusRequest();
        message.MassStatusReqID = new MassStatusReqID(IdGenerator.GetString());
        message.MassStatusReqType = new MassStatusReqType(7);
        LoggerHelper.LogInfo(this, "Request for orders:[{0}]", message.MassStatusReqID.Obj);
        _fixExecutor.Send(message);
    }

    /// <summary>
    /// Handles the custom portfolio report. Each one sets Balance from TotalNetValue and
    /// BlockedMargin from tag 20040. When the Symbol differs from the currency in tag 20023, it
    /// also updates the position keyed by SecurityID; otherwise it sets the portfolio's OpenPnL
    /// from tag 20030.
    /// </summary>
    private void ProcessMessagePositionReportPortfolio(QuickFix.Message message)
    {
        var account = message.GetString(Tags.Account);

        ProcessPortfolio(account, account, message, (msg, port) =>
        {
            var currency = msg.GetString(20023);
            port.Balance = msg.GetDecimal(Tags.TotalNetValue);
            port.BlockedMargin = msg.GetDecimal(20040);

            var symbol = message.GetString(Tags.Symbol);
            var securityId = message.GetString(Tags.SecurityID);

            if (symbol != currency)
            {
                ProcessPosition(account, securityId, msg, (m, update, manager) =>
                {
                    var longQty = m.IsSetField(Tags.LongQty) ? m.GetDecimal(Tags.LongQty) : decimal.Zero;
                    var shortQty = m.IsSetField(Tags.ShortQty) ? m.GetDecimal(Tags.ShortQty) : decimal.Zero;
                    // Net volume is long minus short: long 5 and short 2 give 3. Missing sides
                    // count as zero.
                    var volume = longQty - shortQty;

                    decimal? openPnl = null;
                    decimal? averagePrice = null;

                    if (m.IsSetField(20030))
                        openPnl = m.GetDecimal(20030);

                    if (m.IsSetField(Tags.AvgPx))
                        averagePrice = m.GetDecimal(Tags.AvgPx);

                    return manager.Update(volume, averagePrice, openPnl, null, null, null, null);
                });
                // This return leaves only the portfolio lambda, so Balance and BlockedMargin set
                // above still apply.
                return;
            }

            if (msg.IsSetField(20030))
                port.OpenPnL = msg.GetDecimal(20030);
        });
    }

    /// <summary>
    /// Logs the request id from custom tag 20020, the value from 20022 and Text; nothing else
    /// happens.
    /// </summary>
    private void ProcessMessagePortfolioReject(QuickFix.Message message)
    {
        LoggerHelper.LogError(this, "Portfolio request [{0}] rejected [{1}] reason [{2}]", message.GetString(20020), message.GetString(20022), message.GetString(Tags.Text));
    }

    /// <summary>
    /// Exante cancel request: the given id becomes ClOrdID, and the symbol data comes from
    /// _symbolDictionary. No Account is sent.
    /// </summary>
    private QuickFix.FIX44.OrderCancelRequest _cancelOrderExante(Order order, long clCancelRequestID)
    {
        var dictionaryItem = _symbolDictionary.TryGetValue(order.Security);

        return new QuickFix.FIX44.OrderCancelRequest
        {
            OrigClOrdID = new OrigClOrdID(order.ExtId.ToInvariantString()),
            ClOrdID = new ClOrdID(clCancelRequestID.ToInvariantString()),
            Symbol = new Symbol(dictionaryItem.GetSymbol()),
            SecurityID = new SecurityID(order.Security.SecurityId),
            SecurityIDSource = new SecurityIDSource(dictionaryItem.GetSecurityIdSource()),
            Side = new Side(order.ToFixSide()),
            TransactTime = new TransactTime(DateTime.UtcNow),
            OrderQty = new OrderQty(order.Unfilled)
        };
    }

    /// <summary>
    /// Exante NewOrderSingle: Market orders get no price, and expiry is sent as ExpireTime rather
    /// than ExpireDate.
    /// </summary>
    private QuickFix.FIX44.NewOrderSingle _registerOrderExante(Order order)
    {
        var dictionaryItem = _symbolDictionary.TryGetValue(order.Security);

        var message = new QuickFix.FIX44.NewOrderSingle
        {
            ClOrdID = new ClOrdID(order.ExtId.ToInvariantString()),
            Symbol = new Symbol(dictionaryItem.GetSymbol()),
            SecurityID = new SecurityID(order.Security.SecurityId),
            SecurityIDSource = new SecurityIDSource(dictionaryItem.GetSecurityIdSource()),
            Account = new Account(order.Portfolio.AccountID),
            Side = new Side(order.ToFixSide()),
            TransactTime = new TransactTime(DateTime.UtcNow),
            OrdType = new OrdType(order.ToFixOrderType()),
            OrderQty = new OrderQty(order.QuantityToFill),
            TimeInForce = order.ToTimeInForce(),
        };

        switch (order.Type)
        {
            case OrderTypes.Limit:
                message.Price = new Price(order.GetNormalizedPrice());
                break;

            case OrderTypes.Market:
                break;

            case OrderTypes.Stop:
                message.StopPx = new StopPx(order.GetNormalizedTriggerPrice());
                break;

            case OrderTypes.StopLimit:
                message.StopPx = new StopPx(order.GetNormalizedTriggerPrice());
                message.Price = new Price(order.GetNormalizedPrice());
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        if (order.HasExpiry())
            message.ExpireTime = order.ToExpireTime();

        return message;
    }

    /// <summary>
    /// Exante replace request: the price fields follow the old order's type, and no TimeInForce or
    /// expiry is sent.
    /// </summary>
    private QuickFix.FIX44.OrderCancelReplaceRequest _modifyOrderExante(Order oldOrder, Order newOrder)
    {
        var dictionaryItem = _symbolDictionary.TryGetValue(oldOrder.Security);

        var message = new QuickFix.FIX44.OrderCancelReplaceRequest
        {
            ClOrdID = new ClOrdID(newOrder.ExtId.ToInvariantString()),
            OrigClOrdID = new OrigClOrdID(oldOrder.ExtId.ToInvariantString()),
            OrderID = new OrderID(oldOrder.Id),
            Symbol = new Symbol(dictionaryItem.GetSymbol()),
            SecurityID = new SecurityID(oldOrder.Security.SecurityId),
            SecurityIDSource = new SecurityIDSource(dictionaryItem.GetSecurityIdSource()),
            Side = new Side(newOrder.ToFixSide()),
            TransactTime = new TransactTime(DateTime.UtcNow),
            OrdType = new OrdType(newOrder.ToFixOrderType()),
            OrderQty = new OrderQty(newOrder.QuantityToFill)
        };

        switch (oldOrder.Type)
        {
            case OrderTypes.Limit:
                message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            case OrderTypes.Market:
                break;

            case OrderTypes.Stop:
                message.StopPx = new StopPx(newOrder.GetNormalizedTriggerPrice());
                break;

            case OrderTypes.StopLimit:
                message.StopPx = new StopPx(newOrder.GetNormalizedTriggerPrice());
                message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        return message;
    }

    /// <summary>
    /// Handles one Exante SecurityList page for a pending search, creating securities and
    /// remembering their symbol data.
    /// </summary>
    private void _processSecurityListExante(SecurityList message)
    {
        var uid = message.IsSetSecurityReqID() ? message.SecurityReqID.Obj : string.Empty;

        if (!_securityFilterRequests.TryGetValue(uid, out var fsr))
        {
            LoggerHelper.LogError(this, "Message SecurityListExante, request not found {0}", message);
            return;
        }

        var total = message.GetListIntValue();
        // A total of 0 raises a "not found" error result.
        if (total == 0)
        {
            RaiseSearchSecuritiesResult(fsr.GetFilter(), new Exception("Securities not found"), Enumerable.Empty<Security>());
            return;
        }

        var nre = message.IsSetNoRelatedSym() ? message.NoRelatedSym.Obj : 0;

        LoggerHelper.LogInfo(this, "Response SecurityList (id=[{1}] nre=[{0}])", nre, uid);

        for (var i = 1; i <= nre; i++)
        {
            var group = (SecurityList.NoRelatedSymGroup) message.GetGroup(i, Tags.NoRelatedSym);

            try
            {
                // Counted before the type check, so groups skipped for an unknown CFI type still
                // count toward the total.
                fsr.SetHandledCount(fsr.GetHandledCount() + 1);

                var code = group.GetGroupInstrumentKey();
                var securityType = group.GetCfiSecType();

                if (!securityType.HasValue)
                    continue;

                ProcessSecurity(code, code, group, (g, _, security) =>
                {
                    var symbol = g.GetSymbol();
                    security.SecurityId = g.GetGroupInstrumentKey();
                    security.Exchange = _processInstrument(g);
                    security.Type = securityType.Value;

                    var key = new InstrumentKey();
                    key.SetSecurityIdSource(g.SecurityIDSource.Obj);
                    key.SetSymbol(symbol);
                    // Keyed by the Security object, so later requests for the same instance find
                    // the symbol and SecurityIDSource.
                    _symbolDictionary[security] = key;

                    var attributes = g.NoInstrAttrib.Obj;
                    for (var j = 1; j <= attributes; j++)
                    {
                        var attribute = (SecurityList.NoRelatedSymGroup.NoInstrAttribGroup) g.GetGroup(j, Tags.NoInstrAttrib);

                        switch (attribute.InstrAttribType.Obj)
                        {
                            // Attribute types 500, 504 and 505 set TickSize, LotSize and
                            // Expiration (yyyyMMdd); other attributes are ignored, and unparsable
                            // numbers become 0.
                            case 500:
                                security.TickSize = attribute.InstrAttribValue.Obj.ToDecimalInvariant(NumberStyles.Number).GetValueOrDefault();
                                break;

                            case 504:
                                security.LotSize = attribute.InstrAttribValue.Obj.ToDecimalInvariant(NumberStyles.Number).GetValueOrDefault();
                                break;

                            case 505:
                                security.Expiration = DateTime.ParseExact(attribute.InstrAttribValue.Obj, "yyyyMMdd", CultureInfo.InvariantCulture);
                                break;
                        }
                    }

                    // The user code maps the server symbol through the alias table, so
                    // "MICEXINDEXCF" becomes "MIX". Futures then get the expiration code appended.
                    var securityCode = symbol;
                    if (_securityCodesIndices.TryGetValue(securityCode, out var index))
                        securityCode = index;

                    if (securityType == SecType.Future)
                        securityCode += security.GetSecurityExpirationCode();

                    security.Code = securityCode;
                    security.Instrument = securityCode;
                    // TickCost is ContractMultiplier (1 when absent) times TickSize: 10 × 0.01
                    // gives 0.1.
                    security.TickCost = (g.IsSetField(Tags.ContractMultiplier) ? g.GetDecimal(Tags.ContractMultiplier) : decimal.One) * security.TickSize;

                    LoggerHelper.LogInfo(this, "Security [{0}] exchange [{1}] securityId [{2}]", securityCode, security.Exchange, security.SecurityId);

                    fsr.GetSecurities().Add(security);
                });
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, "ProcessMessageSecurityList(SecurityList message) Index:[{0}] {1}", group.ToString(), ex);
                RaiseError(ex);
            }
        }

        // The search completes only once groups across all pages add up to the announced total.
        OnMarketDataRequestUnsubscribeDone(fsr, total, true, true);
    }

    /// <summary>
    /// Maps the SPBEX exchange to "MIX" and "MICMSE-STK" to MOEX, comparing case-insensitively.
    /// Other exchanges are returned in their original case.
    /// </summary>
    private string _processInstrument(SecurityList.NoRelatedSymGroup group)
    {
        var exchange = group.GetSecurityExchange();
        var upper = exchange.ToUpperInvariant();

        if (upper == Constants.ExchangeSpbex)
            return "MIX";

        if (upper == "MICMSE-STK")
            return Constants.ExchangeMoex;

        return exchange;
    }

    private void _sendLogonMarketData()
    {
        TryConnectToMarketData();
    }

    /// <summary>
    /// Requests the full security list after the Quik logon. Its id is not registered as a pending
    /// search, so the reply only updates securities and raises no search result.
    /// </summary>
    private void _sendSecurityListRequestQuik()
    {
        if (!QuikSearchAllSecurities)
            return;
            
        var id = IdGenerator.GetString();
        
        LoggerHelper.LogInfo(this, "Request for securities SecurityReqID[{0}]", id);

        var message = new SecurityListRequest
        {
            SecurityReqID = new SecurityReqID(id),
            SecurityListRequestType = new SecurityListRequestType()
        };

        _getMessageSession().Send(message);
    }

    /// <summary>
    /// Obveno/Quik search; Symbol and SecurityExchange are sent only when the filter has them.
    /// </summary>
    private void _searchSecuritiesMarketData(SecurityFilter filter, string id)
    {
        var message = new SecurityListRequest
        {
            SecurityReqID = new SecurityReqID(id),
            SecurityListRequestType = new SecurityListRequestType()
        };

        if (!string.IsNullOrWhiteSpace(filter.Code))
            message.Symbol = new Symbol(filter.Code);

        if (!string.IsNullOrWhiteSpace(filter.Exchange))
            message.SecurityExchange = new SecurityExchange(filter.Exchange);

        _getMessageSession().Send(message);
    }

    /// <summary>
    /// Subscribes five levels plus trades for one security, identified by code and exchange, with
    /// incremental updates.
    /// </summary>
    private void _subscribeObvenoAndQuik(Security security, string requestId)
    {
        var message = new MarketDataRequest
        {
            MDReqID = new MDReqID(requestId),
            SubscriptionRequestType = new SubscriptionRequestType(SubscriptionRequestType.SNAPSHOT_PLUS_UPDATES),
            MarketDepth = new QuickFix.Fields.MarketDepth(5),
            MDUpdateType = new MDUpdateType(MDUpdateType.INCREMENTAL_REFRESH)
        };

        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.TRADE)});
        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.BID)});
        message.AddGroup(new MarketDataRequest.NoMDEntryTypesGroup {MDEntryType = new MDEntryType(MDEntryType.OFFER)});

        message.AddGroup(new MarketDataRequest.NoRelatedSymGroup
        {
            Symbol = new Symbol(security.Code),
            SecurityExchange = new SecurityExchange(security.Exchange)
        });

        _getMessageSession().Send(message);
    }

    /// <summary>
    /// Creates or updates a security for each group, logging and raising per-group failures. A
    /// matching pending search is then completed by this single message.
    /// </summary>
    private void _processEsecurityListObvenoQuik(SecurityList message)
    {
        var nre = message.IsSetNoRelatedSym() ? message.NoRelatedSym.Obj : 0;
        var reqid = message.IsSetSecurityReqID() ? message.SecurityReqID.Obj : string.Empty;

        LoggerHelper.LogInfo(this, "Response SecurityList (id=[{1}] nre=[{0}])", nre, reqid);

        for (var i = 1; i <= nre; i++)
        {
            var group = (SecurityList.NoRelatedSymGroup)message.GetGroup(i, Tags.NoRelatedSym);
            try
            {
                var security = group.GetGroupInstrumentKey();
                ProcessSecurity(security, security, group, (_, _, sec) =>
                {
                    sec.Code = group.GetSymbol();
                    sec.Exchange = group.GetSecurityExchange();
                    sec.Instrument = group.GetSecurityDescription();
                    sec.Type = group.GetSecurityType();
                    // TickSize is taken from RoundLot, TickCost from MarginRatio and LotSize from
                    // ContractMultiplier, each defaulting to 1.
                    sec.TickSize = group.IsSetRoundLot() ? group.RoundLot.Obj : decimal.One;
                    sec.TickCost = group.IsSetMarginRatio() ? group.MarginRatio.Obj : decimal.One;
                    sec.LotSize = group.IsSetContractMultiplier() ? group.ContractMultiplier.Obj : decimal.One;

                    if (group.IsSetEndDate())
                        sec.Expiration = group.EndDate.Obj.ToDateTimeInvariant("yyyyMMdd").GetValueOrDefault();
                });
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, "ProcessMessageSecurityList(SecurityList message) Index:[{0}] {1}", group.ToString(), ex);
                RaiseError(ex);
            }
        }

        if (!_securityFilterRequests.TryGetValue(reqid, out var sfr))
            return;

        _securityFilterRequests.Remove(reqid);

        // The result filters all securities the base class knows, not only those in this message.
        RaiseSearchSecuritiesResult(sfr.GetFilter(), null, Securities.Filter(sfr.GetFilter(), true, true, false));
    }

    /// <summary>
    /// Requests positions under a new PosReqID with an empty Account field.
    /// </summary>
    private void _sendPositionsMassRequest()
    {
        var message = new RequestForPositions
        {
            PosReqID = new PosReqID(IdGenerator.GetString()),
            Account = new Account()
        };
        LoggerHelper.LogInfo(this, "Request for positions:[{0}]", message.PosReqID.Obj);

        _fixExecutor.Send(message);
    }

    private void _sendOrderStatusMassRequest()
    {
        var message = new OrderMassStatusRequest();
        message.MassStatusReqID = new MassStatusReqID(IdGenerator.GetString());
        message.MassStatusReqType = new MassStatusReqType(7);
        LoggerHelper.LogInfo(this, "Request for orders:[{0}]", message.MassStatusReqID.Obj);
        _fixExecutor.Send(message);
    }

    /// <summary>
    /// Obveno cancel request with a fresh ClOrdID and the remaining Unfilled quantity; OrdType is
    /// added through SetField.
    /// </summary>
    private QuickFix.FIX44.OrderCancelRequest _cancelOrderObveno(Order order)
    {
        var message = new QuickFix.FIX44.OrderCancelRequest
        {
            OrigClOrdID = new OrigClOrdID(order.ExtId.ToInvariantString()),
            OrderID = new OrderID(order.Id),
            ClOrdID = new ClOrdID(IdGenerator.GetString()),
            Symbol = new Symbol(order.Security.Code),
            SecurityExchange = new SecurityExchange(order.Security.Exchange),
            SecurityID = new SecurityID(order.Security.SecurityId),
            SecurityType = new SecurityType("FUT"),
            Account = new Account(order.GetOrderAccountId()),
            Side = new Side(order.ToFixSide()),
            TransactTime = new TransactTime(DateTime.UtcNow),
            OrderQty = new OrderQty(order.Unfilled)
        };
        message.SetField(new OrdType(order.ToFixOrderType()));

        // The OCO group is echoed on cancel, and reports read it back from ComplianceID for OBVENO.
        if (!string.IsNullOrWhiteSpace(order.OCOGroup))
            message.ComplianceID = new ComplianceID(order.OCOGroup);

        return message;
    }

    /// <summary>
    /// Same as the Obveno cancel but without the OCO group.
    /// </summary>
    private QuickFix.FIX44.OrderCancelRequest _cancelOrderQuik(Order order)
    {
        var message = new QuickFix.FIX44.OrderCancelRequest
        {
            OrigClOrdID = new OrigClOrdID(order.ExtId.ToInvariantString()),
            OrderID = new OrderID(order.Id),
            ClOrdID = new ClOrdID(IdGenerator.GetString()),
            Symbol = new Symbol(order.Security.Code),
            SecurityExchange = new SecurityExchange(order.Security.Exchange),
            SecurityID = new SecurityID(order.Security.SecurityId),
            SecurityType = new SecurityType("FUT"),
            Account = new Account(order.GetOrderAccountId()),
            Side = new Side(order.ToFixSide()),
            TransactTime = new TransactTime(DateTime.UtcNow),
            OrderQty = new OrderQty(order.Unfilled)
        };
        message.SetField(new OrdType(order.ToFixOrderType()));
        return message;
    }

    /// <summary>
    /// Builds the order for Obveno and Quik. For Quik, ApplyOrderPriceRules first changes the order
    /// itself using the safe-spread settings, so the prices sent are the adjusted ones.
    /// </summary>
    private QuickFix.FIX44.NewOrderSingle _registerOrderObveno(Order order)
    {
        if (ConnecionType == FixConnecionType.Quik)
            order.ApplyOrderPriceRules(QuikSafeSpreadForStopOrderType, QuikSafeSpreadForStopOrder);

        var message = new QuickFix.FIX44.NewOrderSingle
        {
            ClOrdID = new ClOrdID(order.ExtId.ToInvariantString()),
            Symbol = new Symbol(order.Security.Code),
            SecurityExchange = new SecurityExchange(order.Security.Exchange),
            SecurityID = new SecurityID(order.Security.SecurityId),
            SecurityType = new SecurityType("FUT"),
            Account = new Account(order.GetOrderAccountId()),
            Side = new Side(order.ToFixSide()),
            TransactTime = new TransactTime(DateTime.UtcNow),
            OrdType = new OrdType(order.ToFixOrderType()),
            OrderQty = new OrderQty(order.QuantityToFill),
            TimeInForce = order.ToTimeInForce()
        };

        switch (order.Type)
        {
            case OrderTypes.Limit:
                message.Price = new Price(order.GetNormalizedPrice());
                break;

            case OrderTypes.Market:
                // Quik Market and Stop orders also carry Price; Obveno sends them without it.
                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(order.GetNormalizedPrice());
                break;

            case OrderTypes.Stop:
                message.StopPx = new StopPx(order.GetNormalizedTriggerPrice());

                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(order.GetNormalizedPrice());
                break;

            case OrderTypes.StopLimit:
                message.StopPx = new StopPx(order.GetNormalizedTriggerPrice());
                message.Price = new Price(order.GetNormalizedPrice());
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        if (order.HasExpiry())
            message.ExpireDate = order.ToExpireDate();

        // ComplianceID carries the OCO group and AgreementID the route, each only when set.
        if (!order.OCOGroup.IsNullOrWhiteSpace())
            message.ComplianceID = new ComplianceID(order.OCOGroup);

        if (!order.Route.IsNullOrWhiteSpace())
            message.AgreementID = new AgreementID(order.Route);

        return message;
    }

    /// <summary>
    /// Obveno/Quik replace request. Quik rules adjust newOrder. OCO comes from newOrder, but the
    /// route and the price-field choice come from the original order.
    /// </summary>
    private QuickFix.FIX44.OrderCancelReplaceRequest _modifyOrderObveno(Order order, Order newOrder)
    {
        if (ConnecionType == FixConnecionType.Quik)
            newOrder.ApplyOrderPriceRules(QuikSafeSpreadForStopOrderType, QuikSafeSpreadForStopOrder);

        var message = new QuickFix.FIX44.OrderCancelReplaceRequest
        {
            OrigClOrdID = new OrigClOrdID(order.ExtId.ToInvariantString()),
            OrderID = new OrderID(order.Id),
            ClOrdID = new ClOrdID(newOrder.ExtId.ToInvariantString()),
            Symbol = new Symbol(order.Security.Code),
            SecurityExchange = new SecurityExchange(order.Security.Exchange),
            SecurityID = new SecurityID(order.Security.SecurityId),
            SecurityType = new SecurityType("FUT"),
            Account = new Account(order.GetOrderAccountId()),
            Side = new Side(newOrder.ToFixSide()),
            TransactTime = new TransactTime(DateTime.UtcNow),
            OrdType = new OrdType(newOrder.ToFixOrderType()),
            OrderQty = new OrderQty(newOrder.QuantityToFill),
            TimeInForce = newOrder.ToTimeInForce()
        };

        switch (order.Type)
        {
            case OrderTypes.Limit:
                message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            case OrderTypes.Market:
                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            case OrderTypes.Stop:
                message.StopPx = new StopPx(newOrder.GetNormalizedTriggerPrice());

                if (ConnecionType == FixConnecionType.Quik)
                    message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            case OrderTypes.StopLimit:
                message.StopPx = new StopPx(newOrder.GetNormalizedTriggerPrice());
                message.Price = new Price(newOrder.GetNormalizedPrice());
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(order.Type), order.Type, null);
        }

        if (newOrder.HasExpiry())
            message.ExpireDate = newOrder.ToExpireDate();

        if (!string.IsNullOrWhiteSpace(newOrder.OCOGroup))
            message.ComplianceID = new ComplianceID(newOrder.OCOGroup);

        if (!string.IsNullOrWhiteSpace(order.Route))
            message.AgreementID = new AgreementID(order.Route);

        return message;
    }

    /// <summary>
    /// Quik changes orders in place only for FORTS securities with QuikUseAtomicReregister on,
    /// reusing the Obveno builder. Otherwise it returns null, and OnModifyOrder falls back to the
    /// base implementation.
    /// </summary>
    private QuickFix.FIX44.OrderCancelReplaceRequest _modifyOrderQuik(Order order, Order newOrder)
    {
        var oldOrder = order;

        if (oldOrder.Security.IsForts() && QuikUseAtomicReregister)
        {
            var message = _modifyOrderObveno(order, newOrder);
            return message;
        }
        else
        {
            return null;
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// State of one security search: its request id, the filter, the securities collected so far,
    /// and a handled count that callers increment per received instrument.
    /// </summary>
    private sealed class PendingSearch
    {
        private readonly string _id;
        private readonly SecurityFilter _filter;
        private readonly List<Security> _securities;
        private int _handledCount;

        public PendingSearch(string id, SecurityFilter filter)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            if (filter == null)
                throw new ArgumentNullException(nameof(filter));

            _id = id;
            _filter = filter;
            _securities = new List<Security>();
        }

        public string GetId() => _id;

        public SecurityFilter GetFilter() => _filter;

        public List<Security> GetSecurities() => _securities;

        public int GetHandledCount() => _handledCount;

        public void SetHandledCount(int value)
        {
            _handledCount = value;
        }

        /// <summary>
        /// Filters the collected securities with the stored filter. With groupByCode and two or
        /// more results, securities sharing a Code collapse to the one with the earliest
        /// Expiration: two "ABC" contracts expiring in March and June keep March.
        /// </summary>
        public IEnumerable<Security> FilterResults(bool securityIsSuccessfullyReceived, bool strict, bool groupByCode)
        {
            var securities = GetSecurities().Filter(GetFilter(), securityIsSuccessfullyReceived, strict, false).CastToArray();

            if (!groupByCode)
                return securities;

            if (securities.Length < 2)
                return securities;

            return securities
                .GroupBy(s => s.Code)
                .Select(g => g.Count() != 1 ? g.OrderBy(s => s.Expiration).First() : g.First())
                .ToArray();
        }
    }

    /// <summary>
    /// Exante symbol and SecurityIDSource for one security, as received in the SecurityList and
    /// sent back in later requests.
    /// </summary>
    private sealed class InstrumentKey
    {
        private string _symbol;
        private string _securityIdSource;

        public string GetSymbol() => _symbol;

        public void SetSymbol(string value)
        {
            _symbol = value;
        }

        public string GetSecurityIdSource() => _securityIdSource;

        public void SetSecurityIdSource(string value)
        {
            _securityIdSource = value;
        }
    }
}
