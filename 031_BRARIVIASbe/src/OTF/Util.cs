/*
 * Reads an unsigned header value of one, two or four bytes at an index, in the given byte order,
 * and returns it as an int. Any other primitive type throws.
 */
using System;
using System.Buffers.Binary;
using BRARIVIA.Sbe.Base;
using BRARIVIA.Sbe.IR;

namespace BRARIVIA.Sbe.OTF
{
	/// <summary>
	/// Reads a header field of the given unsigned kind and byte order.
	/// </summary>
	public static class Util
	{
		public static int UnsignedInt(DirectBuffer buffer, int index, PrimitiveType type, ByteOrder byteOrder)
		{
			var span = buffer.Buffer.AsSpan(index);
			var little = byteOrder == ByteOrder.LittleEndian;
			switch (type)
			{
				case PrimitiveType.Uint8:
					// A single byte has no byte order, so byteOrder is not used for this case.
					return buffer.Uint8Get(index);
				case PrimitiveType.Uint16:
					return little ? BinaryPrimitives.ReadUInt16LittleEndian(span) : BinaryPrimitives.ReadUInt16BigEndian(span);
				case PrimitiveType.Uint32:
					return (int)(little ? BinaryPrimitives.ReadUInt32LittleEndian(span) : BinaryPrimitives.ReadUInt32BigEndian(span));
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}
	}
}
