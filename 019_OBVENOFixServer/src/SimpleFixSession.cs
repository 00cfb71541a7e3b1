/*
 * Plugs FIX messages into the SocketSession base. Received bytes go through the server-side
 * parser, and each completed message is passed to the handler. Queued outgoing messages are
 * stamped with SenderId, TargetId and the current UTC time, then packed into one UTF-8 send
 * buffer. A logout is not written by this class: it is built and handed to the same handler that
 * receives incoming messages.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;
using OBVENO.DataFeedsCore.SessionServer;
using BRARIVIA.Fix;
using QuickFix;
using QuickFix.Fields;
using Utils.Common.Logging;
using Logout = QuickFix.FIX44.Logout;

namespace OBVENO.FixServer
{
	public sealed class SimpleFixSession : SocketSession<Message>
	{
		private readonly Action<SimpleFixSession, Message> _handler;
		private readonly FixParser _parser;
		private readonly byte[] _buffer;
		private string _senderId;
		private string _targetId;

		public SimpleFixSession(Socket socket, Action<SimpleFixSession, Message> handler) : base(SessionInfoType.Incoming, socket)
		{
			if (handler == null)
				throw new ArgumentNullException(nameof(handler));

			_handler = handler;
			_buffer = new byte[512];
			_parser = new FixParser(FixConnecionType.Server);
		}

		public string SenderId
		{
			get => _senderId;
			set => _senderId = value;
		}

		public string TargetId
		{
			get => _targetId;
			set => _targetId = value;
		}

		protected override void SetSendBuffer(ConcurrentQueue<Message> items, SocketAsyncEventArgs e)
		{
			Message message;
			var builder = new StringBuilder();

			// The message is peeked rather than dequeued, so one that does not fit stays at the
			// front; it is stamped again when the next buffer is built.
			while (items.TryPeek(out message))
			{
				message.Header.SetField(new SenderCompID(SenderId));
				message.Header.SetField(new TargetCompID(TargetId));
				message.Header.SetField(new SendingTime(DateTime.UtcNow));
				
				var str = message.ConstructString(); // the message as sent, with its BodyLength and CheckSum

				// A message that would take the batch past 1400 characters waits for the next
				// buffer, unless the batch is still empty. For example, 1000 characters already
				// added plus 500 more breaks here, while a single 2000-character message is still
				// sent alone.
				if (str.Length + builder.Length > 1400 && builder.Length != 0)
					break;

				this.LogDebug("I Send", SenderId, str);
				builder.Append(str);

				items.TryDequeue(out message);
			}

			var buffer = Encoding.UTF8.GetBytes(builder.ToString());

			e.SetBuffer(buffer, 0, buffer.Length);
		}

		protected override void SetReceiveBuffer(SocketAsyncEventArgs e)
		{
			e.SetBuffer(_buffer, 0, _buffer.Length);
		}

		protected override void SendLogout(string reason = null)
		{
			var logout = new Logout();

			if (!string.IsNullOrWhiteSpace(reason))
				logout.Text = new Text(reason);

			_handler(this, logout);
		}

		protected override void Process(SocketAsyncEventArgs e)
		{
			foreach (var message in _parser.Process(e.Buffer, e.BytesTransferred))
			{
				this.LogDebug("Receive", SenderId, message);
				_handler(this, message);
			}
		}
	}
}
