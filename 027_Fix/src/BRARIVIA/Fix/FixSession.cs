/*
 * Runs one FIX session over TCP. Connect opens the socket, creates the parser and starts a
 * background thread. That thread polls the stream, raises NewMessage for each parsed message, and
 * sends a Heartbeat or TestRequest after HeartbeatTimeout of silence in either direction. Send
 * stamps the header and sequence number and queues the message; at most one asynchronous write is
 * in flight, and its completion starts the next. Disconnect cancels the thread and waits for it,
 * and the thread closes the socket and resets state itself.
 */
namespace BRARIVIA.Fix;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using global::Utils.Common;
using global::Utils.Common.Logging;
using QuickFix.Fields;
using QuickFix.FIX44;

public class FixSession : BaseLoggerSource
{
    private readonly object seqLockObject = new();
    private readonly object buffSyncObj = new();
    private TcpClient tcpClient;
    private NetworkStream networkStream;
    private FixParser fixParser;
    private CancellationTokenSource cancellationTokenSource;
    private Thread sessionThread;
    private bool isConnected;
    /// <summary>
    /// Set when a Logout is sent or received; once it is true, socket errors no longer raise
    /// ConnectionError.
    /// </summary>
    private bool wasLogon;
    /// <summary>
    /// True while a write chain runs. It is guarded by buffSyncObj, so only one caller starts
    /// SendQueue.
    /// </summary>
    private bool isAsyncSending;
    /// <summary>
    /// A read that did not finish within the wait is kept here and picked up again on the next
    /// ReadSocket call.
    /// </summary>
    private IAsyncResult readAsyncResult;
    private readonly Queue<QuickFix.Message> sendMsgQueue = new();
    private DateTime lastSendMsg;
    private DateTime lastRecvMsg;
    private string senderId;
    private string targetId;
    private string beginString;
    private FixConnecionType connecionType;
    /// <summary>
    /// Defaults to zero, and with zero both the Heartbeat and the TestRequest checks fire on every
    /// loop pass.
    /// </summary>
    private TimeSpan heartbeatTimeout;
    private readonly IdGenerator testRequestIdGenerator = new(1);
    private int nextMsgSeqNum;

    public FixSession() => LoggingLevel = LoggingLevel.Off;

    #region Public

    public string SenderId
    {
        get => senderId;
        set => senderId = value;
    }

    public string TargetId
    {
        get => targetId;
        set => targetId = value;
    }

    public string BeginString
    {
        get => beginString;
        private set => beginString = value;
    }

    public FixConnecionType ConnecionType
    {
        get => connecionType;
        set => connecionType = value;
    }

    public TimeSpan HeartbeatTimeout
    {
        get => heartbeatTimeout;
        set => heartbeatTimeout = value;
    }

    public bool IsConnected
    {
        get => isConnected;
        // Raises ConnectionStateChanged only on a real change. The session thread sets it true at
        // the start of MainThreadMethod and false at the end.
        private set
        {
            if (isConnected == value)
                return;

            isConnected = value;
            ConnectionStateChanged?.Invoke();
        }
    }

    public int NextMsgSeqNum
    {
        get => nextMsgSeqNum;
        private set => nextMsgSeqNum = value;
    }

    public event Action ConnectionStateChanged;
    public event Action<Exception> Error;
    public event Action<Exception> ConnectionError;
    public event Action<QuickFix.Message> NewMessage;

    /// <summary>
    /// Blocks until TCP connects, and throws while a session thread still exists. It does not reset
    /// the sequence number, so call ResetSeqNum first if numbering must restart.
    /// </summary>
    public void Connect(string server, int port)
    {
        LoggerName = ToString();
        this.LogInfo("Connect to {0}:{1}", server, port);

        if (sessionThread != null)
            throw new InvalidOperationException($"{nameof(Connect)} bad state");

        BeginString = FeedExtensions.ToFixConnectionName(ConnecionType);
        fixParser = new FixParser(ConnecionType);
        tcpClient = new TcpClient();
        tcpClient.Connect(server, port);
        networkStream = tcpClient.GetStream();
        readAsyncResult = null;
        wasLogon = false;

        this.LogInfo("Start thread");

        sessionThread = new Thread(MainThreadMethod)
        {
            IsBackground = true, Name = TargetId
        };

        // Must exist before Start, because the thread reads its token straight away.
        cancellationTokenSource = new CancellationTokenSource();
        sessionThread.Start();

        this.LogInfo("Call connect completed");
    }
    
    /// <summary>
    /// Can block for up to about the 1000 ms read wait. Calling it from a handler running on the
    /// session thread would make Join wait on its own thread.
    /// </summary>
    public void Disconnect()
    {
        this.LogInfo("Call disconnect");
    
        if (sessionThread == null)
        {
            this.LogWarn("Thread not exist");
            return;
        }
    
        cancellationTokenSource.Cancel();
        sessionThread.Join();
    
        this.LogInfo("Call disconnect completed");
    }
    
    public void Send(QuickFix.Message message)
    {
        if (message == null)
            throw new ArgumentNullException(nameof(message));

        if (networkStream == null)
            throw new InvalidOperationException("Session dos't been connected");

        message.Header.SetField(new QuickFix.Fields.BeginString(beginString));
        message.Header.SetField(new QuickFix.Fields.SenderCompID(senderId));
        message.Header.SetField(new QuickFix.Fields.TargetCompID(targetId));

        // SendingTime, the sequence number and the enqueue all happen under one lock, so queue
        // order matches sequence order.
        lock (buffSyncObj)
        {
            message.Header.SetField(new QuickFix.Fields.SendingTime(DateTime.UtcNow));
            message.Header.SetField(new QuickFix.Fields.MsgSeqNum((ulong) GetNextSendSeqNum()));

            sendMsgQueue.Enqueue(message);
            if (isAsyncSending)
                return;

            isAsyncSending = true;
        }
        SendQueue();
    }

    private void SendQueue()
    {
        QuickFix.Message msg;

        lock (buffSyncObj)
            msg = sendMsgQueue.Dequeue();

        var msgType = msg.Header.GetField(Tags.MsgType);
        if (msgType == MsgType.LOGOUT)
            wasLogon = true;

        var fixMessage = msg.ConstructString(); // the message as sent, with its BodyLength and CheckSum
        var byteBuff = Encoding.UTF8.GetBytes(fixMessage);

        this.LogDebug("Sending message:\n{0}", fixMessage);
        lastSendMsg = DateTime.Now;

        try
        {
            networkStream.BeginWrite(byteBuff, 0, byteBuff.Length, SendCompleteEvent, null);
        }
        catch (ObjectDisposedException)
        {
            this.LogWarn($"networkStream closed");
        }
        catch (SocketException e)
        {
            this.LogError($"Can't read msg from server", e);
            if (wasLogon == false)
                ConnectionError?.Invoke(e);
        }
        catch (Exception e)
        {
            this.LogError($"Can't send msg to client", e);
            Error?.Invoke(e);
        }
    }

    /// <summary>
    /// Runs on an I/O completion thread. Send uses the same lock, so a message enqueued at the same
    /// moment is either taken by this chain or starts a new one.
    /// </summary>
    private void SendCompleteEvent(IAsyncResult ar)
    {
        try
        {
            networkStream.EndWrite(ar);
            var isNextSend = false;

            lock (buffSyncObj)
            {
                if (sendMsgQueue.Count > 0)
                    isNextSend = true;
                else
                    isAsyncSending = false;
            }
            if (isNextSend)
                SendQueue();
        }
        catch (ObjectDisposedException)
        {
            this.LogWarn($"networkStream closed");
        }
        catch (Exception e)
        {
            this.LogError($"{nameof(SendCompleteEvent)}", e);
            Error?.Invoke(e);
        }
    }

    #endregion

    private void MainThreadMethod()
    {
        IsConnected = true;
        lastRecvMsg = DateTime.Now;
        lastSendMsg = DateTime.Now;

        var buffer = new byte[8192];
        var token = cancellationTokenSource.Token;
        var bytesRead = 0;

        while (!token.IsCancellationRequested)
        {
            try
            {
                // Returns 0 after a 1000 ms wait with no data, which lets the loop check
                // cancellation and the timers.
                bytesRead = ReadSocket(buffer, 1000);
                var curTime = DateTime.Now;

                foreach (var curMsg in fixParser.Process(buffer, bytesRead))
                {
                    this.LogDebug("Receiving message:\n{0}", curMsg);

                    if (curMsg.Header.GetField(Tags.MsgType) == MsgType.LOGOUT)
                        wasLogon = true;

                    lastRecvMsg = curTime;

                    NewMessage?.Invoke(curMsg);
                }

                if (curTime - lastSendMsg >= HeartbeatTimeout)
                {
                    this.LogDebug($"{nameof(HeartbeatTimeout)} Heartbeat");
                    Send(new Heartbeat());
                }

                // lastRecvMsg changes only when a complete message arrives, so a TestRequest is
                // sent on every pass until one does.
                if (curTime - lastRecvMsg >= HeartbeatTimeout)
                {
                    this.LogDebug($"{nameof(HeartbeatTimeout)} TestRequest");
                    Send(new TestRequest(new QuickFix.Fields.TestReqID(testRequestIdGenerator.GetString())));
                }
            }
            catch (OperationCanceledException)
            {
                this.LogWarn($"Operation Cnceled");
                break;
            }
            catch (SocketException e)
            {
                // This ends the session, including the ConnectionReset that ReadSocket throws when
                // the peer closes.
                this.LogError($"Can't read msg from server", e);
                if (wasLogon == false)
                    ConnectionError?.Invoke(e);
                break;
            }
            catch (Exception e)
            {
                // Other errors, such as parse failures, are reported and the loop keeps reading.
                this.LogError($"{nameof(MainThreadMethod)} error", e);
                Error?.Invoke(e);
            }
        }

        // Clearing sessionThread lets Connect run again. IsConnected is set false last, so its
        // handlers see the fully reset session.
        sessionThread = null;
        readAsyncResult = null;
        wasLogon = false;

        networkStream.Dispose();
        tcpClient.Close();
        networkStream = null;
        tcpClient = null;

        lock (buffSyncObj)
        {
            sendMsgQueue.Clear();
            isAsyncSending = false;
        }

        this.LogInfo($"{nameof(MainThreadMethod)}");

        IsConnected = false;
    }

    /// <summary>
    /// A pending read keeps filling the array it was started with, so every call must pass the same
    /// buffer.
    /// </summary>
    private int ReadSocket(byte[] buffer, int timeout)
    {
        int bytesRead;

        try
        {
            if (readAsyncResult == null)
                readAsyncResult = networkStream.BeginRead(buffer, 0, buffer.Length, null, null);

            readAsyncResult.AsyncWaitHandle.WaitOne(timeout);
            
            if (readAsyncResult.IsCompleted == false)
                return 0;

            var tempResult = readAsyncResult;
            readAsyncResult = null;
            bytesRead = networkStream.EndRead(tempResult);

            // A completed read that returns zero bytes means the peer closed the connection.
            if (bytesRead == 0)
                throw new SocketException((int)SocketError.ConnectionReset);
            return bytesRead;
        }
        catch (IOException ioException)
        {
            // A timeout wrapped in IOException counts as no data. Other socket errors are
            // unwrapped so the caller's SocketException handler catches them.
            var s = ioException.InnerException as SocketException;

            if (s?.SocketErrorCode == SocketError.TimedOut)
                return 0;
            if (s != null)
                throw s;
            throw;
        }
    }

    #region Messages

    #region Sequence Number

    public void ResetSeqNum()
    {
        lock (seqLockObject)
            NextMsgSeqNum = 0;
    }

    /// <summary>
    /// Pre-increments, so after ResetSeqNum the first message gets 1.
    /// </summary>
    private int GetNextSendSeqNum()
    {
        lock (seqLockObject)
        {
            var num = NextMsgSeqNum + 1;
            NextMsgSeqNum = num;
            return num;
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Connect also uses this as the logger name, e.g. Cts-S1-&gt;T1.
    /// </summary>
    public override string ToString()
        => $"{ConnecionType}-{SenderId}->{TargetId}";
}
