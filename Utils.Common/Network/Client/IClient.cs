namespace Utils.Common.Network.Client
{
	using System;
	using System.Net;

	/// <summary>
	/// A client that keeps one connection to a server.
	/// </summary>
	public interface IClient
	{
		EndPoint EndPoint { get; set; }

		ConnectionStates ConnectionState { get; }

		event Action Connected;

		event Action Disconnected;

		event Action<Exception> ConnectionError;

		void Connect();

		void Disconnect();
	}

	/// <summary>
	/// A client that sends messages of one type and receives messages of another.
	/// </summary>
	public interface IClient<in TSend, TReceive> : IClient
	{
		void Send(TSend message);
	}
}
