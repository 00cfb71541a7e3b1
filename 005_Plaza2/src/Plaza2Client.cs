/*
 * Maintains one CGate connection for a set of replication schemes and turns the stream traffic
 * into messages passed to a single callback. Configure builds the connection and one StreamSession
 * per stream. Start then runs a background thread that opens, polls and reopens the connection
 * and, while it is active, drives every session's listener. Sessions report transaction, data,
 * clear-deleted and state events back to the outer client, which forwards them and sets an online
 * flag. Sessions persist table revisions and the life number to XML so that a restart can resume
 * where replication stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using BRARIVIA.Plaza2;
using BRARIVIA.Plaza2.Schemas;
using ru.micexrts.cgate;
using ru.micexrts.cgate.message;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Message = BRARIVIA.Plaza2.Schemas.Message;
using Stream = BRARIVIA.Plaza2.Schemas.Stream;
using State = ru.micexrts.cgate.State;

/// <summary>
/// Configure must run before Start, because the worker thread reads the connection and listeners
/// that Configure creates, and Stop relies on them too.
/// </summary>
internal sealed class Plaza2Client : BaseLoggerSource, IStateSource
{
    private readonly Action<Message> _onMessage;
    /// <summary>
    /// Holds one session per distinct stream among the configured schemes. The worker thread polls
    /// it and Stop empties it.
    /// </summary>
    private List<StreamSession> _plaza2Listeners;
    private Connection _connection;
    private string _connectionName;
    /// <summary>
    /// Read by each StreamSession's constructor, so it has to be set before the sessions are built.
    /// </summary>
    private bool _isUniversalConnection;
    /// <summary>
    /// Created anew by each Start. The worker reads its token once at start-up, and Stop cancels it
    /// to end the loop.
    /// </summary>
    private CancellationTokenSource _canellationTokenSource;
    private Thread _plaza2Thread;
    private State _state;
    /// <summary>
    /// True only while every listener reports Online. It is recomputed on each listener state
    /// change.
    /// </summary>
    private bool _isOnline;
    /// <summary>
    /// Used as the pause after connection failures and as the minimum gap between listener reopen
    /// attempts and repeated error logs.
    /// </summary>
    private TimeSpan _reconnectInterval = TimeSpan.FromSeconds(3);

    public Plaza2Client(ILoggerSource parentLoggerSource, Action<Message> onMessage)
    {
        if (parentLoggerSource is null) throw new ArgumentNullException(nameof(parentLoggerSource));
        if (onMessage is null) throw new ArgumentNullException(nameof(onMessage));
        _onMessage = onMessage;
        ParentLoggerSource = parentLoggerSource;
    }

    public TimeSpan GetReconnectDelay() => _reconnectInterval;

    public void SetReconnectDelay(TimeSpan value) => _reconnectInterval = value;

    public State CurrentState() => _state;

    public bool IsOpen() => _isOnline;

    /// <summary>
    /// Publishes a SessionStateMessage only when the state actually differs, so the polling loop
    /// can call it on every pass without flooding the callback.
    /// </summary>
    private void SetState(State state)
    {
        if (_state == state)
            return;

        LoggerHelper.LogInfo(this, "connection state changed to {state}", state);
        _state = state;
        _onMessage(new SessionStateMessage(this, _state));
    }

    /// <summary>
    /// Follows the same change-only rule as SetState and raises OnlineChangedMessage, which carries
    /// just the client, so receivers read the value through IsOpen.
    /// </summary>
    public void SetOnline(bool isOnline)
    {
        if (_isOnline == isOnline)
            return;

        LoggerHelper.LogInfo(this, "online state changed to {isOnline}", isOnline);
        _isOnline = isOnline;
        _onMessage(new OnlineChangedMessage(this));
    }

    public void Configure(string iniFileFolder, string connectionString, string connectionName, bool isUniversalConnection, string databaseRootFolder, IEnumerable<Scheme> schemes)
    {
        LoggerName = "Plaza2SchemeLoader " + connectionName;

        _connectionName = connectionName;
        // The address gets an "@" prefix when the caller asks for a universal connection, and the
        // connection name is passed as the application name.
        var connectionIniString = $"{(isUniversalConnection ? "@" : string.Empty)}p2tcp://{connectionString};app_name={_connectionName}&";
        // A non-blank database folder adds the md revision policy options, pointing the library at
        // that folder.
        if (!string.IsNullOrWhiteSpace(databaseRootFolder))
            connectionIniString += $";minrevpolicy=md;md_folder={databaseRootFolder}&";
        LoggerHelper.LogInfo(this, "connection ini string {connectionIniString}", connectionIniString);
        _connection = new Connection(connectionIniString);

        // Materialises the sequence once, because it is indexed, counted and grouped below.
        var schemes2 = schemes as Scheme[] ?? schemes.ToArray();
        // Treated as universal only when the first scheme's stream is in group 5 and there are at
        // least two schemes. A single group-5 scheme stays non-universal.
        _isUniversalConnection = schemes2[0].Stream.GroupId == 5 && schemes2.Length > 1;
        // The order book stream is skipped entirely. Each remaining stream gets one session
        // holding all its schemes, with this client's handler subscribed for state changes.
        _plaza2Listeners = schemes2.Where(w => w.Stream != Stream.FortsOrderBook).GroupBy(g => g.Stream, (key, enumerable) =>
         {
             var result = new StreamSession(iniFileFolder, this, key, enumerable);
             result.AddStateChanged(OnListenerStateChanged);
             return result;
         }).ToList();
    }

    /// <summary>
    /// Allowed only once per thread lifetime; a second call while a thread exists throws. The
    /// thread is a background thread, so it does not keep the process alive.
    /// </summary>
    public void Start()
    {
        LoggerHelper.LogInfo(this, "Start {GetHashCode}", GetHashCode());

        if (_plaza2Thread is not null)
            throw new InvalidOperationException("уже была попытка запуска");

        _plaza2Thread = new Thread(Plaza2ThreadExec) { IsBackground = true, Name = _connectionName };
        _canellationTokenSource = new CancellationTokenSource();
        _plaza2Thread.Start();

        LoggerHelper.LogInfo(this, "Start {GetHashCode}", GetHashCode());
    }

    public void Stop()
    {
        LoggerHelper.LogInfo(this, "Stop {GetHashCode}", GetHashCode());
        if (_plaza2Thread is null)
            return;
        // Cancelling also wakes a WaitCancellation in progress, so Join returns after the current
        // pass rather than after a full reconnect delay.
        _canellationTokenSource.Cancel();
        _plaza2Thread.Join();
        _plaza2Thread = null;
        // Listeners are closed after the thread has joined, so nothing polls them while they are
        // being disposed.
        foreach (var listener in _plaza2Listeners)
        {
            listener.Close();
        }
        _plaza2Listeners.Clear();
        // Close is called only on an active connection. Dispose is called in every case.
        if (_connection.State == State.Active)
        {
            _connection.Close();
        }
        _connection.Dispose();
        LoggerHelper.LogInfo(this, "Stop {GetHashCode}", GetHashCode());
    }

    /// <summary>
    /// Each pass reads the connection state, publishes it, and takes one step. An error state is
    /// closed, a closed state is reopened, an opening state is processed without waiting, and an
    /// active state is processed with a 15 ms wait before the listeners are driven.
    /// </summary>
    private void Plaza2ThreadExec()
    {
        LoggerHelper.LogInfo(this, "Plaza2ThreadExec {GetHashCode} started", GetHashCode());
        var cancellationToken = _canellationTokenSource.Token;
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                var connectionState = _connection.State;
                SetState(connectionState);

                switch (connectionState)
                {
                    // Closing here moves the connection to Closed, so the next pass tries to open
                    // it again.
                    case State.Error:
                        _connection.Close();
                        break;
                    // If opening fails, an ErrorMessage2 reaches the callback and the loop pauses
                    // one reconnect delay before the next attempt.
                    case State.Closed:
                        try
                        {
                            _connection.Open(string.Empty);
                        }
                        catch (CGateException ex)
                        {
                            LoggerHelper.LogError(this, $"Open {ex.ErrCode}", ex, true);
                            _onMessage(
                                new ErrorMessage2(this,
                                    new Exception($"Случилась ошибка при старте модуля работы с Плаза2 для '{_connectionName}': {ex.ErrCode}:{ex.Message}",
                                        ex)));
                            WaitCancellation(cancellationToken);
                        }
                        break;
                    // Process(0) advances the handshake without blocking. A timeout is logged and
                    // followed by a reconnect-delay pause, while other errors are only logged.
                    case State.Opening:
                        var errorOpening = _connection.Process(0);
                        if (errorOpening == ErrorCode.TimeOut)
                        {
                            LoggerHelper.LogError(this, "Connection " + _connectionName + ": " + CGate.GetErrorDesc(errorOpening));
                            WaitCancellation(cancellationToken);
                        }
                        else if (errorOpening != ErrorCode.Ok)
                        {
                            LoggerHelper.LogError(this, "Connection errror cgate_p2repl." + _connectionName + ": " +
                                               CGate.GetErrorDesc(errorOpening));
                        }
                        break;
                    case State.Active:
                        // Ok and TimeOut both count as normal here; only other codes are logged.
                        // The listeners are polled whatever the result.
                        var errorConnection = _connection.Process(15);
                        switch (errorConnection)
                        {
                            case ErrorCode.Ok: break;
                            case ErrorCode.TimeOut: break;
                            default:
                                LoggerHelper.LogError(this, "Connection error " + _connectionName + ": " +
                                                   CGate.GetErrorDesc(errorConnection));
                                break;
                        }

                        // Listener callbacks, and so every forwarded message, run on this worker
                        // thread.
                        _plaza2Listeners.ForEach(f => f.Process());
                        break;
                }
            }
            catch (CGateException cgateExcetion)
            {
                // A CGate failure pauses one reconnect delay before the loop continues. Any other
                // exception is logged and the loop continues at once.
                LoggerHelper.LogError(this, $"{nameof(Plaza2ThreadExec)} error for {_connectionName}: {cgateExcetion.ErrCode}", cgateExcetion, true);
                WaitCancellation(cancellationToken);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, $"{nameof(Plaza2ThreadExec)} error for {_connectionName}", ex, true);
            }
        }

        // Reports Closed once the loop ends, so subscribers see a final state even when the
        // connection was active.
        SetState(State.Closed);
        LoggerHelper.LogInfo(this, "Plaza2ThreadExec {GetHashCode} exited", GetHashCode());
    }

    /// <summary>
    /// Sleeps for the reconnect delay, but returns early if cancellation is requested.
    /// </summary>
    private void WaitCancellation(CancellationToken token)
    {
        var interval = GetReconnectDelay();
        _ = token.WaitHandle.WaitOne(interval);
    }

    /// <summary>
    /// Recomputes the online flag from every listener. With no listeners, All yields true.
    /// </summary>
    private void OnListenerStateChanged(StreamSession listener, SessionState2 state)
    {
        LoggerHelper.LogInfo(this, "Listener для {0} перешёл в {1} состояние", listener, state);
        SetOnline(_plaza2Listeners.All(a => a.GetState() == SessionState2.Online));
    }

    /// <summary>
    /// Forwarded only for schemes accepted by TradingExtensions.IsNonAggregate. The same filter
    /// applies to OnIsLive and OnTnCommitMessage.
    /// </summary>
    private void OnTnBeginMessage(Scheme scheme)
    {
        if (!TradingExtensions.IsNonAggregate(scheme)) return;
        _onMessage(new SchemeRequestMessage(scheme.Type));
    }

    private void OnMessage(Message message)
    {
        _onMessage(message);
    }

    private void OnIsLive(Scheme scheme, long timestamp)
    {
        if (!TradingExtensions.IsNonAggregate(scheme)) return;
        _onMessage(new SchemeMessage(scheme.Type, timestamp));
    }

    private void OnTnCommitMessage(Scheme scheme)
    {
        if (!TradingExtensions.IsNonAggregate(scheme)) return;
        _onMessage(new SchemeTypeMessage(scheme.Type));
    }

    /// <summary>
    /// Wraps one CGate listener for one stream. It owns that stream's schemes keyed by table name,
    /// builds the listener's open parameters from saved revisions or a replication state, and keeps
    /// those revisions in step with incoming data.
    /// </summary>
    private sealed class StreamSession
    {
        private readonly string _iniFileFolder;
        private readonly Plaza2Client _p2SchemeLoader;
        /// <summary>
        /// Keyed by table name and matched against incoming message names, so two schemes with the
        /// same table name make the constructor throw.
        /// </summary>
        private readonly Dictionary<string, Scheme> _schemes;
        private readonly Listener _listener;
        private readonly Stream _stream;
        /// <summary>
        /// True if any scheme asks to save revisions. When it is false, revisions are neither
        /// loaded nor stored.
        /// </summary>
        private readonly bool _storeRevisions;
        /// <summary>
        /// Both timestamps start at DateTime.MinValue, so the first open attempt and the first
        /// error log happen without waiting.
        /// </summary>
        private DateTime errorOpenLastTime;
        private DateTime lastTimeListenerOpen;
        /// <summary>
        /// Starts as Opened, the enum's first member, so a first MsgOpen raises no state change.
        /// </summary>
        private SessionState2 _state;
        private string _replstateInfo;
        /// <summary>
        /// The replication life number. A change reported by the server invalidates every stored
        /// revision.
        /// </summary>
        private uint _lifenum;

        private Action<StreamSession, SessionState2> StateChanged;

        public StreamSession(string iniFileFolder, Plaza2Client p2SchemeLoader, Stream stream, IEnumerable<Scheme> schemes)
        {
            var schemesArray = schemes as Scheme[] ?? schemes.ToArray();
            _iniFileFolder = iniFileFolder;
            _p2SchemeLoader = p2SchemeLoader;
            _schemes = schemesArray.ToDictionary(d => d.TableName);
            _stream = stream;
            _storeRevisions = schemesArray.Any(w => w.SaveRevisions);

            // On a universal connection, data named "deal_info" is routed to the first scheme of
            // this stream.
            if (p2SchemeLoader._isUniversalConnection)
            {
                _schemes.Add("deal_info", schemesArray[0]);
            }

            // Saved revisions have to be loaded before the listener is created, because the open
            // mode string is built from them later.
            LoadRevisions();

            LoggerHelper.LogInfo(_p2SchemeLoader, "listener {0} {1}", _stream.Name, GetListenerIniString());
            // The listener is bound to the client's connection, so the connection must already
            // exist when Configure builds the sessions.
            _listener = new Listener(p2SchemeLoader._connection, GetListenerIniString());
            _listener.Handler += OnDataGet;
        }

        public SessionState2 GetState() => _state;

        private void SetState(SessionState2 state)
        {
            if (_state == state)
                return;
            _state = state;
            StateChanged?.Invoke(this, _state);
        }

        /// <summary>
        /// Adds the handler without a lock by retrying the compare-and-swap until no other thread
        /// has replaced the delegate in between.
        /// </summary>
        public void AddStateChanged(Action<StreamSession, SessionState2> handler)
        {
            Action<StreamSession, SessionState2> oldValue = StateChanged;
            Action<StreamSession, SessionState2> comparand;
            Action<StreamSession, SessionState2> newValue;
            do
            {
                comparand = oldValue;
                newValue = comparand + handler;
                oldValue = System.Threading.Interlocked.CompareExchange(ref StateChanged, newValue, comparand);
            } while (oldValue != comparand); // пока подписка происходит параллельно
        }

        public void RemoveStateChanged(Action<StreamSession, SessionState2> handler)
        {
            Action<StreamSession, SessionState2> oldValue = StateChanged;
            Action<StreamSession, SessionState2> comparand;
            Action<StreamSession, SessionState2> newValue;
            do
            {
                comparand = oldValue;
                newValue = comparand - handler;
                oldValue = System.Threading.Interlocked.CompareExchange(ref StateChanged, newValue, comparand);
            } while (oldValue != comparand); // пока подписка происходит параллельно
        }

        /// <summary>
        /// Combines the stream name, the scheme file under db_scheme, and the scheme name. A
        /// universal connection adds a leading flag and a second scheme segment.
        /// </summary>
        private string GetListenerIniString()
        {
            var builder = new StringBuilder();

            var p2ReplFileName = Path.Combine(_iniFileFolder, "db_scheme", _stream.SchemeFileName);
            builder.AppendFormat("{0}stream={1};table_set \"|FILE|{2}\";||{3}",
                _p2SchemeLoader._isUniversalConnection ? "universal;" : string.Empty,
                _stream.Name,
                p2ReplFileName,
                _stream.SchemeName);

            if (_p2SchemeLoader._isUniversalConnection)
            {
                builder.AppendFormat(";scheme=|FILE|{0}&|STRING|{1}||{2}", "dedb/message.ini", Path.Combine(_iniFileFolder, "db_scheme", "dealer_info.ini"), _stream.SchemeName);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Online mode sends only the mode. Other modes resume from the saved replstate when one
        /// exists, and otherwise from the life number plus a revision per table, with 0 for tables
        /// that do not save revisions. For example, SnapshotOnline with life number 7 and a saving
        /// table "orders" at 120 gives mode=snapshot+online;lifenum=7;tables="orders":120.
        /// </summary>
        private string GetListenModeString()
        {
            var builder = new StringBuilder();
            // Every mode except SnapshotOnline is sent as its lower-cased enum name.
            builder.AppendFormat("mode={0}", _stream.Mode != StreamMode.SnapshotOnline ? _stream.Mode.ToString().ToLower() : "snapshot+online");
            if (_stream.Mode == StreamMode.Online)
                return builder.ToString();
            if (string.IsNullOrWhiteSpace(_replstateInfo))
            {
                builder.AppendFormat(";lifenum={0}", _lifenum);
                foreach (var scheme in _schemes.Values)
                    builder.AppendFormat(";tables=\"{0}\":{1}", scheme.TableName, scheme.SaveRevisions ? scheme.Revision : 0);
            }
            else
                builder.AppendFormat(";replstate=\"{0}\"", _replstateInfo);
            return builder.ToString();
        }

        /// <summary>
        /// Called from the worker thread on each active pass. A closed listener is reopened at most
        /// once per reconnect interval, and an errored one is closed so that a later pass reopens
        /// it.
        /// </summary>
        public void Process()
        {
            try
            {
                var listenerState = _listener.State;
                switch (listenerState)
                {
                    case State.Closed:
                        // The timestamp is updated before Open, so a failing Open still waits a
                        // full interval before the next attempt.
                        if (DateTime.Now - lastTimeListenerOpen > _p2SchemeLoader._reconnectInterval)
                        {
                            lastTimeListenerOpen = DateTime.Now;
                            SetState(SessionState2.Closed);
                            LoggerHelper.LogInfo(_p2SchemeLoader, "Listener {0} is going to try to open {1}", _stream.Name, GetListenModeString());
                            _listener.Open(GetListenModeString());
                        }
                        break;
                    case State.Error:
                        SetState(SessionState2.Error);
                        _listener.Close();
                        break;
                }
            }
            catch (CGateException cgateException)
            {
                // CGate errors are logged at most once per reconnect interval, to avoid a log
                // entry on every 15 ms pass.
                if (DateTime.Now - errorOpenLastTime > _p2SchemeLoader._reconnectInterval)
                {
                    errorOpenLastTime = DateTime.Now;
                    LoggerHelper.LogError(_p2SchemeLoader, $"Ошибка при подключении к потоку {_stream.Name}: {cgateException.ErrCode}", cgateException, true);
                }
            }
        }

        /// <summary>
        /// Close is called only on an active listener, while Dispose is called in every case.
        /// </summary>
        public void Close()
        {
            if (_listener.State == State.Active)
                _listener.Close();
            _listener.Dispose();
        }

        /// <summary>
        /// Overwrites db_revisions/&lt;stream&gt;.xml with the life number and the revision of each
        /// saving table, creating the folder if needed.
        /// </summary>
        private void StoreRevisions()
        {
            if (!_storeRevisions)
                return;
            var revisionsDirectory = Path.Combine(_iniFileFolder, "db_revisions");
            var revisionsStorePath = Path.Combine(revisionsDirectory, $"{_stream.Name}.xml");
            if (!Directory.Exists(revisionsDirectory))
                Directory.CreateDirectory(revisionsDirectory);
            using var writer = new StreamWriter(revisionsStorePath, false);
            var revisions = _schemes.Values.Where(scheme => scheme.SaveRevisions);

            new XmlSerializer(typeof(StreamRevisions))
                .Serialize(writer, new StreamRevisions()
                    {
                        LifeNum = _lifenum,
                        Revisions = revisions.Select(s => new TableRevision(s.TableName, s.Revision)).ToList()
                    }
                );
        }

        /// <summary>
        /// Restores the life number and per-table revisions from the stream's XML file if it
        /// exists. A stored revision equal to the default value is skipped, so the scheme keeps its
        /// current revision.
        /// </summary>
        private void LoadRevisions()
        {
            if (!_storeRevisions)
                return;
            var revisionsDirectory = Path.Combine(_iniFileFolder, "db_revisions");
            var revisionsStorePath = Path.Combine(revisionsDirectory, $"{_stream.Name}.xml");
            if (!File.Exists(revisionsStorePath))
                return;

            using var reader = new StreamReader(revisionsStorePath, false);
            var streamRevisions = (StreamRevisions)new XmlSerializer(typeof(StreamRevisions)).Deserialize(reader);
            _lifenum = (uint)streamRevisions.LifeNum;
            var revisions = _schemes.Values.Where(w => w.SaveRevisions);
            // Duplicate table names in the file make ToDictionary throw. That exception is not
            // caught here, so it reaches the constructor's caller.
            var revisionsDictionary = streamRevisions.Revisions.ToDictionary(d => d.Name, d => d.Revision);
            foreach (var scheme in revisions)
            {
                var dbRevision = revisionsDictionary.TryGetValue(scheme.TableName);
                if (dbRevision != default)
                    scheme.Revision = dbRevision;
            }
        }

        /// <summary>
        /// Runs on the worker thread inside the listener's processing. It returns 0 for handled
        /// messages, or the CGate error code when a CGateException occurs.
        /// </summary>
        private int OnDataGet(Connection cnn, Listener listener, ru.micexrts.cgate.message.Message message)
        {
            try
            {
                switch (message.Type)
                {
                    case MessageType.MsgOpen:
                        SetState(SessionState2.Opened);
                        LoggerHelper.LogInfo(_p2SchemeLoader, "listener {0} Opened {1}", _stream.Name, _state);
                        break;

                    case MessageType.MsgClose:
                        SetState(SessionState2.Closed);
                        LoggerHelper.LogInfo(_p2SchemeLoader, "listener {0} Close {1}", _stream.Name, _state);
                        break;

                    case MessageType.MsgP2ReplOnline:
                        SetState(SessionState2.Online);
                        break;

                    // Transaction boundaries are announced for every scheme of the stream,
                    // whichever tables the transaction touches.
                    case MessageType.MsgTnBegin:
                        foreach (var scheme in _schemes.Values)
                            _p2SchemeLoader.OnTnBeginMessage(scheme);
                        return 0;

                    case MessageType.MsgTnCommit:
                        foreach (var scheme in _schemes.Values)
                            _p2SchemeLoader.OnTnCommitMessage(scheme);
                        return 0;

                    // Data for tables this session does not know is dropped. Known data is
                    // forwarded first, and only then is the scheme's revision advanced.
                    case MessageType.MsgStreamData:
                    {
                        var streamMessage = (StreamDataMessage)message;
                        var scheme = _schemes.TryGetValue(streamMessage.MsgName);
                        if (scheme != null)
                        {
                            _p2SchemeLoader.OnMessage(new Message(scheme, streamMessage));
                            scheme.Revision = streamMessage.Rev;
                        }

                        return 0;
                    }
                    // The clear-deleted table revision is passed to each scheme as a live
                    // timestamp.
                    case MessageType.MsgP2ReplClearDeleted:
                    {
                            var rev = ((P2ReplClearDeletedMessage)message).TableRev;
                            LoggerHelper.LogInfo(_p2SchemeLoader, "stream {0} MsgP2ReplClearDeleted TableRev={1}", _stream.Name, rev);
                            foreach (var scheme in _schemes.Values)
                                _p2SchemeLoader.OnIsLive(scheme, rev);
                        return 0;
                    }
                    // Null padding is trimmed from the state. Storing it means a later reopen
                    // resumes from this replstate rather than from per-table revisions.
                    case MessageType.MsgP2ReplReplState:
                    {
                            _replstateInfo = ((P2ReplStateMessage)message).ReplState.TrimEnd(new[] { '\0' });
                            LoggerHelper.LogInfo(_p2SchemeLoader, "stream {0} MsgP2ReplReplState {1}", _stream.Name, _replstateInfo);
                            StoreRevisions();
                        return 0;
                    }
                    // A changed life number clears the replstate and resets every revision to 0,
                    // then saves that, so the next open starts from scratch.
                    case MessageType.MsgP2ReplLifeNum:
                    {
                        var lifenum = ((P2ReplLifeNumMessage)message).LifeNumber;
                        LoggerHelper.LogInfo(_p2SchemeLoader, "stream {0} MsgP2ReplLifeNum {1}", _stream.Name, lifenum);
                        if (_lifenum != lifenum)
                        {
                            _lifenum = lifenum;
                            _replstateInfo = string.Empty;
                            foreach (var scheme in _schemes.Values)
                                scheme.Revision = 0;
                            StoreRevisions();
                        }

                        break;
                    }
                }
            }
            catch (CGateException eCg)
            {
                LoggerHelper.LogError(_p2SchemeLoader, $"OnDataGetStreamChilientMessage {_stream.Name}: {eCg.ErrCode}", eCg, true);
                return (int)eCg.ErrCode;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(_p2SchemeLoader, "OnDataGetStreamChilientMessage " + _stream.Name, ex, true);
            }

            // Also reached when a non-CGate exception was logged, so those failures return 0 to
            // the listener.
            return default;
        }

        public override string ToString()
        {
            return _stream.Name;
        }
    }

    /// <summary>
    /// Per-listener state. The client counts itself online only when every listener is Online.
    /// </summary>
    private enum SessionState2
    {
        Opened,
        Closed,
        Online,
        Error
    }
}
