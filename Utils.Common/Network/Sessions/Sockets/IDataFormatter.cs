namespace Utils.Common.Network.Sessions.Sockets
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Frames messages on a byte stream.
	/// </summary>
	public interface IDataFormatter
	{
		/// <summary>
		/// The bytes to write for one message.
		/// </summary>
		byte[] Format(byte[] data);

		/// <summary>
		/// Takes received bytes and gives the messages that are now whole; the rest is kept for
		/// the next call.
		/// </summary>
		IEnumerable<ReadOnlyMemory<byte>> Parse(ReadOnlySpan<byte> received);
	}
}
