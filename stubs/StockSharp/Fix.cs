// Stand-in for StockSharp.Fix: the FIX message adapter that 036's MT5 connector creates, and the order condition
// that 030 and 036 exchange. No FIX engine is behind it: the adapter opens a TCP session to its Address, logs on
// with its login and comp ids, and hands each message it takes in to the counterparty and each message the
// counterparty sends to its output, one message a line (MessageWire).
namespace StockSharp.Fix
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Security;
	using System.Threading;

	using Ecng.Common;

	using StockSharp.Logging;
	using StockSharp.Messages;

	public enum FixStopOrderTypes { StopLoss, TakeProfit }

	public class FixOrderCondition : OrderCondition
	{
		public FixStopOrderTypes? Type { get; set; }

		public decimal? StopPrice { get; set; }

		public decimal? Offset { get; set; }

		public override string ToString() => $"{Type} Stop={StopPrice} Offset={Offset}";
	}

	/// <summary>What the adapter sends first on its session.</summary>
	public class FixLogon
	{
		public string Login { get; set; }

		public string Password { get; set; }

		public string SenderCompId { get; set; }

		public string TargetCompId { get; set; }
	}

	public class FixMessageAdapter : MessageAdapter
	{
		private readonly object _sync = new();
		private TcpClient _client;
		private StreamWriter _writer;
		private bool _closing;

		public FixMessageAdapter(IdGenerator transactionIdGenerator)
		{
			TransactionIdGenerator = transactionIdGenerator ?? throw new ArgumentNullException(nameof(transactionIdGenerator));
			HeartbeatInterval = TimeSpan.FromSeconds(30);
			SupportedInMessages = Enum.GetValues<MessageTypes>()
				.Where(t => t is not (MessageTypes.Security or MessageTypes.Execution or MessageTypes.Portfolio or MessageTypes.PositionChange))
				.ToArray();
		}

		public IdGenerator TransactionIdGenerator { get; }

		public EndPoint Address { get; set; }

		public string Login { get; set; }

		public SecureString Password { get; set; }

		public string SenderCompId { get; set; }

		public string TargetCompId { get; set; }

		/// <summary>Executions of orders this session did not place are handed on too.</summary>
		public bool SupportUnknownExecutions { get; set; }

		protected override bool OnSendInMessage(Message message)
		{
			switch (message.Type)
			{
				case MessageTypes.Connect:
					Open();
					return true;
				case MessageTypes.Disconnect:
					Close();
					SendOutMessage(new DisconnectMessage());
					return true;
				default:
					lock (_sync)
					{
						if (_writer == null)
						{
							if (message.Type != MessageTypes.Time)
								SendOutMessage(new ErrorMessage { Error = new InvalidOperationException($"Not connected: {message}") });
							return false;
						}
						MessageWire.Write(_writer, message);
					}
					return true;
			}
		}

		private void Open()
		{
			try
			{
				if (Address == null)
					throw new InvalidOperationException("The address is not set.");

				var client = new TcpClient();
				switch (Address)
				{
					case IPEndPoint ip:
						client.Connect(ip);
						break;
					case DnsEndPoint dns:
						client.Connect(dns.Host, dns.Port);
						break;
					default:
						throw new NotSupportedException($"Address {Address}");
				}

				var stream = client.GetStream();
				lock (_sync)
				{
					_closing = false;
					_client = client;
					_writer = new StreamWriter(stream) { AutoFlush = true };
					MessageWire.WriteLogon(_writer, new FixLogon
					{
						Login = Login,
						Password = Password == null ? null : new NetworkCredential(string.Empty, Password).Password,
						SenderCompId = SenderCompId,
						TargetCompId = TargetCompId,
					});
				}
				AddLog(LogLevels.Info, $"Session to {Address} opened as {SenderCompId}.");

				var reader = new StreamReader(stream);
				new Thread(() => Read(client, reader)) { IsBackground = true, Name = "FixMessageAdapter" }.Start();
			}
			catch (Exception error)
			{
				Close();
				SendOutMessage(new ConnectMessage { Error = error });
			}
		}

		private void Read(TcpClient client, StreamReader reader)
		{
			Exception error = null;
			try
			{
				Message message;
				while ((message = MessageWire.Read(reader)) != null)
					SendOutMessage(message);
			}
			catch (Exception e)
			{
				error = e;
			}

			bool byUs;
			lock (_sync)
				byUs = _closing || _client != client;
			if (!byUs)
			{
				Close();
				SendOutMessage(new DisconnectMessage { Error = error ?? new IOException("The counterparty closed the session.") });
			}
		}

		private void Close()
		{
			lock (_sync)
			{
				_closing = true;
				_writer = null;
				_client?.Dispose();
				_client = null;
			}
		}
	}
}

namespace StockSharp.Algo
{
	/// <summary>Namespace only: 030 imports it and calls nothing of it.</summary>
	internal static class NamespaceHolder
	{
	}
}

namespace StockSharp.Algo.Server
{
	/// <summary>A client's session on the server side, in which requests arrive.</summary>
	public interface IMessageListenerSession
	{
		string SessionId { get; }
	}
}
