/*
 * Converts DirectBuffer instances to and from byte arrays for network transport, passing the bytes
 * through raw Deflate when UseCompression is set. Serialize takes the buffer's Buffer array and
 * compresses it if enabled. Deserialize decompresses if enabled and wraps the bytes in one
 * DirectBuffer. Both ends must use the same UseCompression setting, because the bytes carry no
 * flag saying whether they are compressed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using BRARIVIA.Core.Sbe;
using Utils.Common.Network.Serialization;

namespace BRARIVIA.Core.Network
{
	public class DirectBufferSerializer : INetworkSerializer<DirectBuffer>
	{
		#region ctors

		public DirectBufferSerializer(bool useCompression = false)
		{
			UseCompression = useCompression;
		}

		public bool UseCompression { get; set; }

		#endregion

		#region INetworkSerializer<DirectBuffer> methods

		public IEnumerable<DirectBuffer> Deserialize(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			if (UseCompression)
			{
				data = Decompress(data);
			}

			// Yields exactly one buffer per payload; as an iterator, the null check and
			// decompression run only once enumeration starts.
			yield return new DirectBuffer(data);
		}

		public byte[] Serialize(DirectBuffer directBuffer)
		{
			if (directBuffer == null)
			{
				throw new ArgumentNullException(nameof(directBuffer));
			}

			var result = directBuffer.Buffer;

			if (UseCompression)
			{
				result = Compress(result);
			}

			return result;
		}

		#endregion

		#region Private methods

		private static byte[] Compress(byte[] data)
		{
			using (var output = new MemoryStream())
			using (DeflateStream compressionStream = new(output, CompressionLevel.Optimal))
			{
				compressionStream.Write(data, 0, data.Length);
				// Disposing here flushes the final Deflate block into output before ToArray reads
				// it; the later using disposal is then a no-op.
				compressionStream.Dispose();

				return output.ToArray();
			}
		}

		private static byte[] Decompress(byte[] data)
		{
			using (var input = new MemoryStream(data))
			using (var output = new MemoryStream())
			using (DeflateStream compressionStream = new(input, CompressionMode.Decompress))
			{
				compressionStream.CopyTo(output);
				return output.ToArray();
			}
		}

		#endregion
	}
}
