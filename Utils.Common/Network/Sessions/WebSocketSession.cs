/*
 * Connects a ClientWebSocket to a URI built from the end point, with per-message deflate if asked.
 * Each sent array goes out as one complete binary message. Received fragments are gathered in one
 * reused stream until the end of a message, then handed to OnNewData. A close message from the
 * server ends the receive loop.
 */
namespace Utils.Common.Network.Sessions
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.WebSockets;
	using System.Threading;
	using System.Threading.Tasks;
	using Utils.Common.Logging;

	/// <summary>
	/// A web socket connection to the end point (wss on port 443, else ws); each binary message is
	/// one message.
	/// </summary>
	public class WebSocketSession : NetworkSession
	{
		private readonly EndPoint endPoint;
		private readonly bool enableCompression;
		private readonly ILoggerSource logger;
		private ClientWebSocket socket;

		/// <param name="enableCompression">Ask the server for per-message deflate.</param>
		/// <param name="logger">Where the session writes what it does.</param>
		public WebSocketSession(EndPoint endPoint, bool enableCompression = false, ILoggerSource logger = null)
		{
			this.endPoint = endPoint;
			this.enableCompression = enableCompression;
			this.logger = logger;
		}

		/// <summary>
		/// The URI is built anew on each read; port 443 gives wss, any other port ws.
		/// </summary>
		private Uri Uri => new Uri((this.endPoint.GetPort() == 443 ? "wss://" : "ws://") + this.endPoint.GetAddressWithPort() + "/");

		protected override async Task ConnectAsync(CancellationToken token)
		{
			// A fresh client is created for each connect, since Disconnect disposes the previous
			// one.
			this.socket = new ClientWebSocket();
			if (this.enableCompression)
				this.socket.Options.DangerousDeflateOptions = new WebSocketDeflateOptions();

			this.logger?.LogDebug("Web socket connecting to {0}", Uri);
			await this.socket.ConnectAsync(Uri, token);
		}

		protected override async Task ReceiveAsync(CancellationToken token)
		{
			var buffer = new byte[65536];
			using var message = new MemoryStream();
			while (true)
			{
				var result = await this.socket.ReceiveAsync(buffer, token);
				if (result.MessageType == WebSocketMessageType.Close)
				{
					this.logger?.LogDebug("Web socket closed by the server: {0} {1}", result.CloseStatus, result.CloseStatusDescription);
					return;
				}

				// One message can arrive over several reads, so the bytes are appended until
				// EndOfMessage.
				message.Write(buffer, 0, result.Count);
				if (!result.EndOfMessage)
					continue;

				// Only Close is checked, so text messages are passed on like binary ones. ToArray
				// copies, so clearing the stream afterwards leaves the passed bytes intact.
				OnNewData(message.ToArray());
				message.SetLength(0);
			}
		}

		/// <summary>
		/// endOfMessage is true, so each array is sent as one whole message.
		/// </summary>
		protected override Task SendAsync(byte[] data, CancellationToken token) => this.socket.SendAsync(data, WebSocketMessageType.Binary, true, token);

		protected override void Disconnect()
		{
			this.socket?.Dispose();
		}
	}
}
