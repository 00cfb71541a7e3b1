namespace Utils.Common.Network.Sessions
{
	using System;

	/// <summary>
	/// A connection that sends and receives whole messages.
	/// </summary>
	public interface INetworkSession
	{
		/// <summary>
		/// True from the start of <see cref="Open"/> until the connection is closed.
		/// </summary>
		bool IsAlive { get; }

		event Action Opened;

		event Action Closed;

		event Action<Exception> Error;

		/// <summary>
		/// One received message.
		/// </summary>
		event Action<ReadOnlyMemory<byte>> NewData;

		/// <summary>
		/// Starts connecting; <see cref="Opened"/> or <see cref="Error"/> tells how it went.
		/// </summary>
		void Open();

		void Close();

		void Send(byte[] data);
	}
}
