/*
 * Runs the server side of one FIX connection over an accepted socket. Start begins a loop of
 * asynchronous reads: each chunk of up to 512 bytes goes to the parser, every completed message is
 * raised through NewMessage, and then the next read is posted. Send stamps the header fields and a
 * sequence number, queues the message, and starts a write if none is in flight. Each write sends
 * up to 15 queued messages as one UTF-8 buffer and continues from its callback while messages
 * remain. A zero-byte read, a failed read or write, or a written Logout closes the session once;
 * all shared state is guarded by _sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using OBVENO.DataFeedsCore;
using BRARIVIA.Fix;
using QuickFix;
using QuickFix.Fields;
using Utils.Common;
using Utils.Common.Logging;

namespace OBVENO.FixServer
{
	public class FixSession : BaseLoggerSource
	{
		/// <summary>
		/// True from the moment a write is started until SendNext finds the queue empty, so only
		/// one write chain runs at a time.
		/// </summary>
		private bool _isSend;
		private readonly Socket _socket;
		private readonly FixParser _parser;
		private readonly byte[] _buffer;
		private readonly List<Message> _messages = new();
		private readonly object _sync = new();
		private bool _isClosed;
		private ClientId _id;
		/// <summary>
		/// Incremented before it is used, so the first message sent gets sequence number 1.
		/// </summary>
		private ulong _msgSeqNum;

		public FixSession(Socket socket)
		{
			if (socket == null)
				throw new ArgumentNullException(nameof(socket));

			LoggerName = $"{nameof(FixServerHost)}.{nameof(FixSession)}";
			_socket = socket;
			// Sends time out after 1000 ms, and on close unsent data gets up to 10 seconds to
			// drain.
			Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 1000);
			Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, 10));
			_buffer = new byte[512];
			_parser = new FixParser(FixConnecionType.Server);
		}

		public Socket Socket => _socket;

		public FixParser Parser => _parser;

		public byte[] Buffer => _buffer;

		public bool IsClosed => _isClosed;

		public ClientId Id { get => _id; set => _id = value; }

		public void Start()
		{
			this.LogDebug("Start");
			lock (_sync)
			{
				_isClosed = false;
				_messages.Clear();
			}

			// Every read reuses the same buffer, and the parser is given only the bytes that read
			// returned.
			Socket.BeginReceive(Buffer, 0, Buffer.Length, SocketFlags.None, EndReceive, this);
			this.LogDebug("Start completed");
		}

		public void Stop()
		{
			this.LogDebug("Stop");
			try
			{
				Socket.Shutdown(SocketShutdown.Both);
			}
			catch (SocketException error)
			{
				this.LogWarn("Stop: Socket shutdown failed", Id, error.Message);
			}

			if (Socket != null && Socket.Connected)
				Socket.Close();
			this.LogDebug("Stop completed");
		}

		public event Action<Exception> Error;

		public event Action ConnectionClosed;

		public event Action<FixSession, Message> NewMessage;

		private void EndReceive(IAsyncResult ar)
		{
			try
			{
				var len = Socket.EndReceive(ar);

				if (len == 0) // when socket close
				{
					CloseConnection();
					return;
				}

				foreach (var message in Parser.Process(Buffer, len))
				{
					this.LogDebug("Receive", Id, message);
					NewMessage.SafeInvoke(this, message);
				}

				// The next read is posted only after this chunk's messages have been handled, so
				// the buffer is not overwritten while it is still being parsed.
				Socket.BeginReceive(Buffer, 0, Buffer.Length, SocketFlags.None, EndReceive, this);
			}
			catch (ObjectDisposedException)
			{
				this.LogWarn("EndReceive: Socket was closed", Id);
			}
			catch (Exception error)
			{
				this.LogError($"EndReceive, Id: {Id}", error, true);
				Error.SafeInvoke(error);
				CloseConnection();
			}
		}

		public void Send(Message message)
		{
			if (message == null)
				throw new ArgumentNullException(nameof(message));

			if (Socket == null)
				throw new InvalidOperationException("Socket is null");

			// Without a client id the caller must stamp sender and target itself; with one, they
			// are always overwritten: the server sends to the client's sender from the client's target.
			if (Id == null)
			{
				if (!message.Header.IsSetField(FixTags.SenderCompID) || !message.Header.IsSetField(FixTags.TargetCompID))
					throw new InvalidOperationException($"The SenderId and TargetId must be seted in message when ClientId is null");
			}
			else
			{
				message.Header.SetField(new SenderCompID(Id.TargetId));
				message.Header.SetField(new TargetCompID(Id.SenderId));
			}

			message.Header.SetField(new SendingTime(DateTime.UtcNow));

			lock (_sync)
			{
				if (IsClosed)
				{
					this.LogWarn("Send => session is closed, message is skipped", GetHashCode());
					return;
				}

				// Numbered in the order the messages are queued, which is the order they are written.
				message.Header.SetField(new MsgSeqNum(++_msgSeqNum));
				_messages.Add(message);

				// A write is already in flight, and its callback picks up this message through
				// SendNext.
				if (_isSend)
				{
					if (_messages.Count > 100)
						this.LogWarn("Send Overflow, Messages Count", _messages.Count);
					return;
				}

				_isSend = true;
			}

			// Called outside the lock, so new messages can still be queued while the batch is
			// built.
			Send();
		}

		private void Send()
		{
			bool stopSending = false;
			var builder = new StringBuilder();

			Message[] messages;
			lock (_sync)
			{
				// A batch takes at most 15 messages; for example, 40 queued messages are written
				// as 15, 15 and 10.
				if (_messages.Count < 15)
				{
					messages = _messages.ToArray();
					_messages.Clear();
				}
				else
				{
					messages = _messages.Take(15).ToArray();
					_messages.RemoveRange(0, 15);
				}
			}
			foreach (var message in messages)
			{
				var fix = message.ConstructString(); // the message as sent, with its BodyLength and CheckSum
				builder.Append(fix);
				this.LogDebug("I Send", Id, fix);
				// A Logout ends the batch, and any messages after it in this batch are not
				// written.
				if (message.Header.GetField(FixTags.MsgType) == MsgType.LOGOUT)
				{
					stopSending = true;
					break;
				}
			}

			var buffer = Encoding.UTF8.GetBytes(builder.ToString());

			try
			{
				Socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(ar =>
				{
					try
					{
						Socket.EndSend(ar);

						// After a Logout has been written the session closes instead of writing
						// more.
						if (stopSending)
							CloseConnection();
						else if (SendNext())
							Send();
					}
					catch (ObjectDisposedException)
					{
						this.LogWarn("I EndSend: Socket was closed", Id);
					}
					catch (Exception error)
					{
						this.LogError($"I EndSend, Id: {Id}", error, true);
						Error.SafeInvoke(error);
						CloseConnection();
					}
				}), null);
			}
			catch (ObjectDisposedException)
			{
				this.LogWarn("I BeginSend: Socket was closed", Id);
			}
			catch (Exception error)
			{
				this.LogError("I BeginSend", error, true);
				Error.SafeInvoke(error);
			}
		}

		/// <summary>
		/// After a batch is written: whether messages queued meanwhile make the next batch; else sending stops until the
		/// next message.
		/// </summary>
		private bool SendNext()
		{
			lock (_sync)
				return _isSend = _messages.Count > 0;
		}

		/// <summary>
		/// Only the first call has effect, because _isClosed is checked and set under the lock;
		/// Stop and ConnectionClosed run outside it.
		/// </summary>
		private void CloseConnection()
		{
			lock (_sync)
			{
				if (IsClosed)
					return;

				_isClosed = true;
				_messages.Clear();
			}

			Stop();
			ConnectionClosed.SafeInvoke();
		}
	}
}
