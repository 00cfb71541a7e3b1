namespace Utils.Common.Network.Sessions.Sockets
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Messages that end with a separator (a line feed, for instance). Received messages come
	/// without it; sent ones are given it.
	/// </summary>
	public class SeparatorFormatter : IDataFormatter
	{
		private readonly byte[] separator;
		private byte[] pending = Array.Empty<byte>();

		public SeparatorFormatter(byte[] separator)
		{
			this.separator = separator;
		}

		public byte[] Format(byte[] data)
		{
			var result = new byte[data.Length + this.separator.Length];
			data.CopyTo(result, 0);
			this.separator.CopyTo(result, data.Length);
			return result;
		}

		public IEnumerable<ReadOnlyMemory<byte>> Parse(ReadOnlySpan<byte> received)
		{
			var buffer = new byte[this.pending.Length + received.Length];
			this.pending.CopyTo(buffer, 0);
			received.CopyTo(buffer.AsSpan(this.pending.Length));

			var messages = new List<ReadOnlyMemory<byte>>();
			var start = 0;
			int index;
			while ((index = buffer.AsSpan(start).IndexOf(this.separator)) >= 0)
			{
				messages.Add(buffer.AsMemory(start, index));
				start += index + this.separator.Length;
			}

			this.pending = buffer.AsSpan(start).ToArray();
			return messages;
		}
	}
}
