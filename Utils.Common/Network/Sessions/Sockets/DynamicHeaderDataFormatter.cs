namespace Utils.Common.Network.Sessions.Sockets
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Messages led by their length, written in a header of as many bytes as it needs: seven bits
	/// a byte, low bits first, the high bit set on every byte but the last.
	/// </summary>
	public class DynamicHeaderDataFormatter : IDataFormatter
	{
		private byte[] pending = Array.Empty<byte>();

		public byte[] Format(byte[] data)
		{
			var header = new List<byte>(5);
			var length = (uint)data.Length;
			while (length >= 0x80)
			{
				header.Add((byte)(length | 0x80));
				length >>= 7;
			}

			header.Add((byte)length);

			var result = new byte[header.Count + data.Length];
			header.CopyTo(result, 0);
			data.CopyTo(result, header.Count);
			return result;
		}

		public IEnumerable<ReadOnlyMemory<byte>> Parse(ReadOnlySpan<byte> received)
		{
			var buffer = new byte[this.pending.Length + received.Length];
			this.pending.CopyTo(buffer, 0);
			received.CopyTo(buffer.AsSpan(this.pending.Length));

			var messages = new List<ReadOnlyMemory<byte>>();
			var start = 0;
			while (TryReadHeader(buffer, start, out var headerSize, out var length) && start + headerSize + length <= buffer.Length)
			{
				messages.Add(buffer.AsMemory(start + headerSize, length));
				start += headerSize + length;
			}

			this.pending = buffer.AsSpan(start).ToArray();
			return messages;
		}

		private static bool TryReadHeader(byte[] buffer, int start, out int headerSize, out int length)
		{
			length = 0;
			for (headerSize = 0; start + headerSize < buffer.Length; headerSize++)
			{
				var b = buffer[start + headerSize];
				length |= (b & 0x7F) << (7 * headerSize);
				if ((b & 0x80) == 0)
				{
					headerSize++;
					return true;
				}
			}

			return false;
		}
	}
}
