/*
 * Carries a SignalR client connection over a WebSocket4Net socket, with small helpers for
 * formatting cookies and selecting them by name. OnStart stores the connection and starts
 * ConnectAsync, which builds a socket carrying the connection's cookies and headers, wires lasting
 * handlers for messages, open, close and error, and adds one-shot ConnectHandlers that settle the
 * connect task. Each connect gets a fresh token source linked with the disconnect token, so
 * cancelling either one cancels the pending connect and closes the socket. When the socket closes
 * without a requested disconnect or a completed abort, Reconnect retries after a delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Http;
using Microsoft.AspNet.SignalR.Client.Infrastructure;
using Microsoft.AspNet.SignalR.Client.Transports;
using WebSocket4Net;

internal sealed class WebSocketTransport : ClientTransportBase
{
    /// <summary>
    /// Replaced on every connect; LostConnection and Dispose cancel it to drop the current socket.
    /// </summary>
    private CancellationTokenSource webSocketTokenSource;

    private CancellationToken disconnectToken;

    private IConnection connection;

    private string connectionData;

    private WebSocket webSocket;

    /// <summary>
    /// Set to 1 atomically so the cleanup in Dispose runs once.
    /// </summary>
    private int disposed;

    /// <summary>
    /// Wait before each reconnect attempt; the constructor sets two seconds.
    /// </summary>
    private TimeSpan reconnectDelay;

    public WebSocketTransport(IHttpClient httpClient)
        : base(httpClient, ResourceStrings.eu(1593377021))
    {
        SetReconnectDelay(TimeSpan.FromSeconds(2.0));
    }

    public TimeSpan GetReconnectDelay()
    {
        return reconnectDelay;
    }

    public void SetReconnectDelay(TimeSpan delay)
    {
        reconnectDelay = delay;
    }

    public override bool SupportsKeepAlive => true;

    protected override void OnStart(IConnection connection, string connectionData, CancellationToken disconnectToken)
    {
        this.connection = connection;
        this.connectionData = connectionData;
        this.disconnectToken = disconnectToken;
        // The continuation runs only when connecting did not succeed; cancellation is reported
        // with a null exception.
        ConnectAsync().ContinueWith(delegate (Task task)
        {
            if (task.IsFaulted)
            {
                ReportError(task.Exception);
            }
            else if (task.IsCanceled)
            {
                ReportError(null);
            }
        }, TaskContinuationOptions.NotOnRanToCompletion);
    }

    public async Task ConnectAsync()
    {
        await ConnectAsync(UrlBuilder.BuildConnect(connection, Name, connectionData));
    }

    /// <summary>
    /// The returned task completes when the socket opens, faults on the first socket error, or is
    /// cancelled when the linked token fires.
    /// </summary>
    private Task ConnectAsync(string url)
    {
        ConnectHandlers handlers = new ConnectHandlers();
        handlers.owner = this;
        handlers.connectCompletion = new TaskCompletionSource<object>();
        Uri webSocketUri = UrlBuilder.ConvertToWebSocketUri(url);
        string webSocketUrl = webSocketUri.OriginalString;
        connection.Trace(TraceLevels.Events, ResourceStrings.eu(1593376910), webSocketUri);
        webSocketTokenSource = new CancellationTokenSource();
        List<KeyValuePair<string, string>> cookies = new List<KeyValuePair<string, string>>();
        if (connection.CookieContainer != null)
        {
            // Cookies are looked up for the connection's own URL, not the WebSocket URI, and
            // copied as name/value pairs.
            foreach (Cookie cookie in connection.CookieContainer.GetCookies(new Uri(connection.Url)))
            {
                cookies.Add(new KeyValuePair<string, string>(cookie.Name, cookie.Value));
            }
        }
        List<KeyValuePair<string, string>> headers = connection.Headers.ToList();
        webSocket = new WebSocket(webSocketUrl, string.Empty, cookies, headers, string.Empty, string.Empty, WebSocketVersion.None, (EndPoint)null, System.Security.Authentication.SslProtocols.None, 0);
        webSocket.MessageReceived += OnMessageReceived;
        webSocket.Opened += OnOpened;
        webSocket.Closed += delegate
        {
            HandleSocketClosed();
        };
        webSocket.Error += delegate (object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            ReportError(e.Exception);
        };
        // Fires if either the per-socket source or the disconnect token is cancelled.
        CancellationToken linkedToken = CancellationTokenSource.CreateLinkedTokenSource(webSocketTokenSource.Token, disconnectToken).Token;
        linkedToken.Register(handlers.CancelConnect);
        linkedToken.Register(handlers.CloseSocket);
        // Kept in fields so each handler can unsubscribe both itself and its partner after the
        // first event.
        handlers.errorHandler = handlers.OnConnectError;
        handlers.openedHandler = handlers.OnConnectOpened;
        webSocket.Error += handlers.errorHandler;
        webSocket.Opened += handlers.openedHandler;
        // Every handler is attached before opening, so an early Opened or Error event is not
        // missed.
        webSocket.Open();
        return handlers.connectCompletion.Task;
    }

    private void OnOpened(object sender, EventArgs e)
    {
        // Runs on every open, but ChangeState succeeds only from Reconnecting, so the first
        // connect raises no OnReconnected.
        MarkReconnected();
    }

    private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        ProcessMessage(e.Message);
    }

    protected override void OnStartFailed()
    {
        Dispose();
    }

    public override Task Send(IConnection connection, string data, string connectionData)
    {
        if (connection == null)
        {
            throw new ArgumentNullException(ResourceStrings.eu(1593376938));
        }
        // The error goes both to the connection and into the returned faulted task.
        if (webSocket.State != WebSocketState.Open)
        {
            InvalidOperationException error = new InvalidOperationException(ResourceStrings.eu(1593376949));
            Task failedTask = TaskExtensions.FromException(error);
            connection.OnError(error);
            return failedTask;
        }
        webSocket.Send(data);
        // Returns at once; the task does not wait for the data to be delivered.
        return Task.FromResult(0);
    }

    internal void ProcessMessage(string message)
    {
        connection.Trace(TraceLevels.Messages, ResourceStrings.eu(1593376876), message);
        ProcessResponse(connection, message);
    }

    internal void MarkReconnected()
    {
        if (connection.ChangeState(ConnectionState.Reconnecting, ConnectionState.Connected))
        {
            connection.OnReconnected();
        }
    }

    internal void HandleSocketClosed()
    {
        connection.Trace(TraceLevels.Events, ResourceStrings.eu(1593376773), Array.Empty<object>());
        // A requested disconnect ends here without reconnecting.
        if (disconnectToken.IsCancellationRequested)
        {
            return;
        }
        if (AbortHandler.TryCompleteAbort())
        {
            return;
        }
        Reconnect();
    }

    /// <summary>
    /// Each pass waits the delay and then connects; success or cancellation ends the loop, and
    /// other failures are reported and retried. With the default two seconds, three failed attempts
    /// mean about six seconds of waiting before the fourth. The loop also ends once the connection
    /// is no longer recently active or can no longer enter Reconnecting.
    /// </summary>
    private async void Reconnect()
    {
        string reconnectUrl = UrlBuilder.BuildReconnect(connection, Name, connectionData);
        while (TransportHelper.VerifyLastActive(connection) && connection.EnsureReconnecting())
        {
            try
            {
                await Task.Delay(GetReconnectDelay());
                await ConnectAsync(reconnectUrl);
                break;
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                if (ExceptionClassifier.IsCancellation(ex))
                {
                    break;
                }
                connection.OnError(ex);
            }
        }
    }

    internal void ReportError(Exception error)
    {
        connection.OnError(error);
    }

    public override void LostConnection(IConnection connection)
    {
        this.connection.Trace(TraceLevels.Events, ResourceStrings.eu(1593376793), Array.Empty<object>());
        // Cancelling fires the linked token, which cancels a pending connect and closes the
        // socket.
        webSocketTokenSource?.Cancel();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // A repeated call only forwards to the base class.
            if (Interlocked.Exchange(ref disposed, 1) == 1)
            {
                base.Dispose(disposing);
                return;
            }
            webSocketTokenSource?.Cancel();
            webSocketTokenSource?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Holds the state of one connect attempt, shared by the token callbacks and the one-shot
    /// socket events.
    /// </summary>
    private sealed class ConnectHandlers
    {
        public TaskCompletionSource<object> connectCompletion;

        public WebSocketTransport owner;

        public EventHandler<SuperSocket.ClientEngine.ErrorEventArgs> errorHandler;

        public EventHandler openedHandler;

        internal void CancelConnect()
        {
            connectCompletion.TrySetCanceled();
        }

        internal void CloseSocket()
        {
            owner.webSocket.Close();
        }

        internal void OnConnectError(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            owner.webSocket.Error -= errorHandler;
            owner.webSocket.Opened -= openedHandler;
            // The completion may already be settled by an open or a cancellation, so it is faulted
            // only if still pending.
            if (connectCompletion.Task.Status != TaskStatus.Faulted && !connectCompletion.Task.IsCompleted)
            {
                connectCompletion.SetException(e.Exception);
            }
        }

        internal void OnConnectOpened(object sender, EventArgs e)
        {
            owner.webSocket.Opened -= openedHandler;
            owner.webSocket.Error -= errorHandler;
            connectCompletion.SetResult(null);
        }
    }
}

/// <summary>
/// Cookie helpers: one joins a cookie's name and value, the other picks a container's cookies for a
/// URI by exact name.
/// </summary>
internal static class CookieExtensions
{
    public static string FormatCookie(this Cookie cookie)
    {
        return cookie.Name + ResourceStrings.eu(1593380179) + cookie.Value;
    }

    public static IEnumerable<Cookie> FilterCookies(this CookieContainer container, Uri uri, string[] names)
    {
        CookieNameFilter filter = new CookieNameFilter();
        filter.Names = names;
        // ToList builds the result now, so later changes to the container do not affect it.
        return container.GetCookies(uri).Cast<Cookie>().Where(filter.Matches)
            .ToList();
    }

    private sealed class CookieNameFilter
    {
        public string[] Names;

        internal bool Matches(Cookie cookie)
        {
            // Matching uses the default string equality, so names must agree exactly, including
            // case.
            return Names.Contains(cookie.Name);
        }
    }
}
