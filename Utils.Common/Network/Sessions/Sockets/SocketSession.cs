/*
 * Sends and receives over a TCP socket to a fixed end point. Each outgoing message is framed by
 * the formatter, and every whole message the formatter parses out of received bytes goes to
 * OnNewData.
 */
namespace Utils.Common.Network.Sessions.Sockets
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// A TCP connection whose messages are framed by a formatter.
	/// </summary>
	public class SocketSession : NetworkSession
	{
		private readonly EndPoint endPoint;
		private readonly IDataFormatter formatter;
		private Socket socket;

		public SocketSession(EndPoint endPoint, IDataFormatter formatter)
		{
			this.endPoint = endPoint;
			this.formatter = formatter;
		}

		protected override async Task ConnectAsync(CancellationToken token)
		{
			// A new socket is made on each connect because Disconnect disposes the old one;
			// NoDelay sends small messages at once.
			this.socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
			await this.socket.ConnectAsync(this.endPoint, token);
		}

		protected override async Task ReceiveAsync(CancellationToken token)
		{
			var buffer = new byte[65536];
			while (true)
			{
				var count = await this.socket.ReceiveAsync(buffer, SocketFlags.None, token);
				// Zero bytes means the peer closed; returning lets RunAsync disconnect and raise
				// Closed.
				if (count == 0)
					return;

				foreach (var message in this.formatter.Parse(buffer.AsSpan(0, count)))
					OnNewData(message);
			}
		}

		protected override async Task SendAsync(byte[] data, CancellationToken token)
		{
			var bytes = this.formatter.Format(data);
			var sent = 0;
			// A send may write fewer bytes than asked, so it loops from the offset reached.
			while (sent < bytes.Length)
				sent += await this.socket.SendAsync(bytes.AsMemory(sent), SocketFlags.None, token);
		}

		protected override void Disconnect()
		{
			this.socket?.Dispose();
		}
	}
}
