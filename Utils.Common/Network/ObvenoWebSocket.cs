using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Utils.Common.Logging;

namespace Utils.Common.Network
{
    /// <summary>
    /// WebSocket client of the connectors: connects in the background, reads messages in a loop
    /// and reports the connection, the messages, errors and the closing through its events.
    /// </summary>
    public class ObvenoWebSocket : IDisposable
    {
        /// <summary>How the connection closed.</summary>
        public class CloseEventArgs : EventArgs
        {
            public CloseEventArgs(WebSocketCloseStatus? closeStatus, string closeStatusDescription)
            {
                CloseStatus = closeStatus;
                CloseStatusDescription = closeStatusDescription;
            }

            /// <summary>The close code the server sent; null where the connection broke.</summary>
            public WebSocketCloseStatus? CloseStatus { get; }

            public string CloseStatusDescription { get; }
        }

        private readonly ILoggerSource _logger;
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private readonly object _sync = new object();
        private ClientWebSocket _socket;
        private CancellationTokenSource _cancellation;
        private bool _closeReported;

        public ObvenoWebSocket(ILoggerSource logger)
        {
            _logger = logger;
        }

        public ObvenoWebSocket(Uri uri)
        {
            Url = uri?.AbsoluteUri;
        }

        /// <summary>The socket is open.</summary>
        public event Action<ObvenoWebSocket> Connected;

        /// <summary>The socket closed, asked for or not.</summary>
        public event Action<ObvenoWebSocket, CloseEventArgs> Disconnected;

        /// <summary>Connecting, reading or sending failed.</summary>
        public event Action<ObvenoWebSocket, Exception> Error;

        /// <summary>A text message came.</summary>
        public event Action<ObvenoWebSocket, string> Message;

        /// <summary>A binary message came.</summary>
        public event Action<ObvenoWebSocket, ReadOnlyMemory<byte>> BytesMessage;

        /// <summary>The socket closed (as <see cref="Disconnected"/>, for callers that need no details).</summary>
        public event Action OnClose;

        public string Url { get; private set; }

        public bool IsConnecting { get; private set; }

        public bool IsConnected { get; private set; }

        /// <summary>The socket is closed or was never opened.</summary>
        public bool IsCompleted => !IsConnected && !IsConnecting;

        /// <summary>The socket underneath.</summary>
        public WebSocket WebSocket => _socket;

        /// <summary>Called with each text message (and the socket and the time it came) before <see cref="Message"/>.</summary>
        public Action<string, ObvenoWebSocket, DateTime> ResponseAction { get; set; }

        /// <summary>Whether the connection asks for a second factor; kept for the connector that sets it.</summary>
        public bool EnableTwoFactorAuthorization { get; set; }

        /// <summary>
        /// Starts connecting to <paramref name="url"/> in the background; <see cref="Connected"/> or
        /// <see cref="Error"/> and <see cref="Disconnected"/> tell how it went.
        /// </summary>
        /// <param name="headers">Request headers to send with the opening request.</param>
        public void StartClient(string url, IDictionary<string, string> headers = null)
        {
            _ = ConnectAsync(url, headers, CancellationToken.None);
        }

        /// <summary>Connects to <see cref="Url"/>; the task ends when the socket is open.</summary>
        public Task ConnectAsync(CancellationToken cancellationToken)
        {
            return ConnectAsync(Url, null, cancellationToken);
        }

        /// <summary>Connects to <paramref name="url"/>; the task ends when the socket is open.</summary>
        public Task ConnectAsync(string url)
        {
            return ConnectAsync(url, null, CancellationToken.None);
        }

        private async Task ConnectAsync(string url, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            ClientWebSocket socket;
            CancellationTokenSource cancellation;

            lock (_sync)
            {
                // A socket still open or closing is dropped: the new one takes its place.
                _cancellation?.Cancel();
                _socket?.Abort();
                _socket?.Dispose();
                _cancellation?.Dispose();

                Url = url;
                IsConnected = false;
                IsConnecting = true;
                _closeReported = false;
                socket = _socket = new ClientWebSocket();
                cancellation = _cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            }

            if (headers != null)
            {
                foreach (var header in headers)
                    socket.Options.SetRequestHeader(header.Key, header.Value);
            }

            try
            {
                _logger?.LogDebug($"Web socket connecting to {url}");
                await socket.ConnectAsync(new Uri(url), cancellation.Token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                IsConnecting = false;
                _logger?.LogError($"Web socket connection to {url} failed", ex);
                Error?.Invoke(this, ex);
                ReportClose(socket);
                throw;
            }

            IsConnecting = false;
            IsConnected = true;
            _logger?.LogDebug($"Web socket connected to {url}");
            Connected?.Invoke(this);

            _ = Task.Run(() => ReceiveAsync(socket, cancellation.Token));
        }

        private async Task ReceiveAsync(ClientWebSocket socket, CancellationToken cancellationToken)
        {
            var buffer = new byte[64 * 1024];
            using var message = new MemoryStream();

            try
            {
                while (socket.State == WebSocketState.Open && !cancellationToken.IsCancellationRequested)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken).ConfigureAwait(false);

                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        // The server closes: the closing is answered, then reported.
                        if (socket.State == WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);

                        break;
                    }

                    message.Write(buffer, 0, result.Count);

                    if (!result.EndOfMessage)
                        continue;

                    var data = new ReadOnlyMemory<byte>(message.GetBuffer(), 0, (int)message.Length);

                    try
                    {
                        if (result.MessageType == WebSocketMessageType.Text)
                        {
                            var text = Encoding.UTF8.GetString(data.Span);
                            ResponseAction?.Invoke(text, this, DateTime.UtcNow);
                            Message?.Invoke(this, text);
                        }
                        else
                            BytesMessage?.Invoke(this, data.ToArray());
                    }
                    catch (Exception ex)
                    {
                        _logger?.LogError("Web socket message handling failed", ex);
                    }

                    message.SetLength(0);
                }
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
            {
                _logger?.LogError($"Web socket {Url} failed", ex);
                Error?.Invoke(this, ex);
            }
            catch (Exception)
            {
                // Stopped on purpose.
            }

            ReportClose(socket);
        }

        /// <summary>Sends a text message.</summary>
        public async Task SendAsync(string message)
        {
            var socket = _socket;
            if (socket == null || socket.State != WebSocketState.Open)
                throw new InvalidOperationException($"Web socket to {Url} is not open.");

            var bytes = Encoding.UTF8.GetBytes(message);

            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, _cancellation?.Token ?? CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger?.LogError($"Web socket {Url} send failed", ex);
                Error?.Invoke(this, ex);
                throw;
            }
            finally
            {
                _sendLock.Release();
            }
        }

        /// <summary>Sends a binary message; the bytes are copied before the call returns.</summary>
        public Task SendAsync(ReadOnlySpan<byte> data)
            => SendBinaryAsync(data.ToArray());

        private async Task SendBinaryAsync(byte[] bytes)
        {
            var socket = _socket;
            if (socket == null || socket.State != WebSocketState.Open)
                throw new InvalidOperationException($"Web socket to {Url} is not open.");

            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Binary, true, _cancellation?.Token ?? CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger?.LogError($"Web socket {Url} send failed", ex);
                Error?.Invoke(this, ex);
                throw;
            }
            finally
            {
                _sendLock.Release();
            }
        }

        /// <summary>Sends a message without waiting: text as it is, any other object as its JSON.</summary>
        public void Send(object message)
        {
            _ = SendAsync(message as string ?? Newtonsoft.Json.JsonConvert.SerializeObject(message));
        }

        /// <summary>Sends a text message (as <see cref="SendAsync"/>).</summary>
        public Task SendTextAsync(string message) => SendAsync(message);

        /// <summary>
        /// Connects to <paramref name="url"/>; the task ends when the socket is open or connecting
        /// failed (reported by <see cref="Error"/>), so <see cref="WebSocket"/>'s state tells which.
        /// </summary>
        public async Task Connect(string url)
        {
            try
            {
                await ConnectAsync(url).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Logged and reported by ConnectAsync.
            }
        }

        /// <summary>
        /// Sends a message without waiting; a failure is logged. <paramref name="binary"/> sends it as a
        /// binary frame, <paramref name="log"/> logs it first.
        /// </summary>
        public async void SendPacketToSocket(string packet, CancellationToken cancellationToken, bool binary = false, bool log = false)
        {
            if (cancellationToken.IsCancellationRequested)
                return;

            if (log)
                _logger?.LogDebug($"Web socket {Url} sends {packet}");

            try
            {
                if (binary)
                    await SendBinaryAsync(Encoding.UTF8.GetBytes(packet)).ConfigureAwait(false);
                else
                    await SendAsync(packet).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger?.LogError($"Web socket {Url} could not send {packet}", ex);
            }
        }

        /// <summary>Closes the socket without waiting (as <see cref="Stop"/>).</summary>
        public void Disconnect() => Stop();

        /// <summary>Closes the socket without waiting; <see cref="Disconnected"/> follows.</summary>
        public void Stop()
        {
            _ = StopAsync();
        }

        /// <summary>Closes the socket; the task ends when it is closed.</summary>
        public async Task StopAsync()
        {
            ClientWebSocket socket;
            CancellationTokenSource cancellation;

            lock (_sync)
            {
                socket = _socket;
                cancellation = _cancellation;
            }

            if (socket == null)
                return;

            try
            {
                if (socket.State == WebSocketState.Open)
                {
                    using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, timeout.Token).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                _logger?.LogDebug($"Web socket {Url} close: {ex.Message}");
            }
            finally
            {
                cancellation?.Cancel();
                ReportClose(socket);
            }
        }

        private void ReportClose(ClientWebSocket socket)
        {
            lock (_sync)
            {
                if (socket != _socket || _closeReported)
                    return;

                _closeReported = true;
                IsConnected = false;
                IsConnecting = false;
            }

            _logger?.LogDebug($"Web socket {Url} closed: {socket.CloseStatus} {socket.CloseStatusDescription}");
            Disconnected?.Invoke(this, new CloseEventArgs(socket.CloseStatus, socket.CloseStatusDescription));
            OnClose?.Invoke();
        }

        public void Dispose()
        {
            Stop();
            _sendLock.Dispose();
        }
    }
}
