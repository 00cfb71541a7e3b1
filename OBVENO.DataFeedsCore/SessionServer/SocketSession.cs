using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;
using Utils.Common.Logging;

namespace OBVENO.DataFeedsCore.SessionServer
{
    /// <summary>Which side opened the connection of a session.</summary>
    public enum SessionInfoType
    {
        /// <summary>This side connected to a server.</summary>
        Client,

        /// <summary>A client connected to this side's server.</summary>
        Incoming,
    }

    /// <summary>
    /// One connection over a socket: reads into the buffers the session gives and hands what came
    /// to <see cref="Process"/>, and sends the queued messages in batches the session packs. When
    /// the connection breaks, the session is told through <see cref="SendLogout"/> without reason.
    /// </summary>
    /// <typeparam name="T">Message the session sends.</typeparam>
    public abstract class SocketSession<T> : BaseLoggerSource
    {
        private readonly Socket _socket;
        private readonly int _maxQueueSize;
        private readonly ConcurrentQueue<T> _sendQueue = new ConcurrentQueue<T>();
        private readonly SocketAsyncEventArgs _receiveArgs = new SocketAsyncEventArgs();
        private readonly SocketAsyncEventArgs _sendArgs = new SocketAsyncEventArgs();
        private int _sending;
        private int _closed;

        /// <param name="maxQueueSize">Messages that may wait to be sent; more close the session. Zero for no limit.</param>
        protected SocketSession(SessionInfoType type, Socket socket, int maxQueueSize = 0)
        {
            Type = type;
            _socket = socket ?? throw new ArgumentNullException(nameof(socket));
            _maxQueueSize = maxQueueSize;
            _receiveArgs.Completed += (_, e) => OnReceived(e);
            _sendArgs.Completed += (_, e) => OnSent(e);
        }

        public SessionInfoType Type { get; }

        /// <summary>The other side accepted the logon.</summary>
        public bool IsLoggedIn { get; private set; }

        public bool IsClosed => Volatile.Read(ref _closed) != 0;

        /// <summary>Starts reading.</summary>
        public void Start()
        {
            SetReceiveBuffer(_receiveArgs);
            Receive();
        }

        /// <summary>Closes the connection.</summary>
        public void Stop()
        {
            CloseClientSocket();
        }

        public void SetLoggedIn()
        {
            IsLoggedIn = true;
        }

        /// <summary>Queues a message and sends it when the socket is free.</summary>
        public void Send(T message)
        {
            if (IsClosed)
                return;

            if (_maxQueueSize > 0 && _sendQueue.Count >= _maxQueueSize)
            {
                this.LogError($"Send queue of {_maxQueueSize} messages is full, the session is closed.");
                CloseClientSocket();
                return;
            }

            _sendQueue.Enqueue(message);
            TrySend();
        }

        /// <summary>Packs queued messages into the send buffer, dequeuing those it takes.</summary>
        protected abstract void SetSendBuffer(ConcurrentQueue<T> items, SocketAsyncEventArgs e);

        /// <summary>Sets the buffer the next read goes into.</summary>
        protected abstract void SetReceiveBuffer(SocketAsyncEventArgs e);

        /// <summary>Ends the session on this side; without reason the connection broke.</summary>
        protected abstract void SendLogout(string reason = null);

        /// <summary>Handles what a read brought and sets the buffer of the next read.</summary>
        protected abstract void Process(SocketAsyncEventArgs e);

        /// <summary>Closes the socket, once.</summary>
        protected void CloseClientSocket()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
                return;

            try
            {
                _socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
                // The other side is gone already.
            }

            _socket.Close();
            IsLoggedIn = false;
        }

        private void Receive()
        {
            try
            {
                while (!IsClosed)
                {
                    if (_socket.ReceiveAsync(_receiveArgs))
                        return;

                    if (!HandleReceived(_receiveArgs))
                        return;
                }
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is SocketException)
            {
                ConnectionLost();
            }
        }

        private void OnReceived(SocketAsyncEventArgs e)
        {
            if (HandleReceived(e))
                Receive();
        }

        /// <summary>Returns whether to read on.</summary>
        private bool HandleReceived(SocketAsyncEventArgs e)
        {
            if (e.SocketError != SocketError.Success || e.BytesTransferred == 0)
            {
                ConnectionLost();
                return false;
            }

            try
            {
                Process(e);
            }
            catch (Exception ex)
            {
                this.LogError("Processing of the received data failed", ex);
                CloseClientSocket();
                return false;
            }

            return !IsClosed;
        }

        private void ConnectionLost()
        {
            if (IsClosed)
                return;

            SendLogout();
            CloseClientSocket();
        }

        private void TrySend()
        {
            while (!IsClosed && !_sendQueue.IsEmpty && Interlocked.CompareExchange(ref _sending, 1, 0) == 0)
            {
                try
                {
                    SetSendBuffer(_sendQueue, _sendArgs);

                    if (_socket.SendAsync(_sendArgs))
                        return;

                    if (!HandleSent(_sendArgs))
                        return;
                }
                catch (Exception ex)
                {
                    this.LogError("Sending failed", ex);
                    Interlocked.Exchange(ref _sending, 0);
                    ConnectionLost();
                    return;
                }
            }
        }

        private void OnSent(SocketAsyncEventArgs e)
        {
            if (HandleSent(e))
                TrySend();
        }

        /// <summary>Returns whether to send on.</summary>
        private bool HandleSent(SocketAsyncEventArgs e)
        {
            Interlocked.Exchange(ref _sending, 0);

            if (e.SocketError != SocketError.Success)
            {
                ConnectionLost();
                return false;
            }

            return true;
        }
    }
}
