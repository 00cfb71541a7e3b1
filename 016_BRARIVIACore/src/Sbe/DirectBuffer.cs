using System.Buffers.Binary;

namespace BRARIVIA.Core.Sbe;

/// <summary>
/// A byte array that the SBE messages read and write their fields in, at absolute positions.
/// It holds nothing to release: disposing it does nothing, and its array stays readable.
/// </summary>
public class DirectBuffer : IDisposable
{
	public DirectBuffer(int capacity)
		: this(new byte[capacity])
	{
	}

	public DirectBuffer(byte[] buffer)
	{
		Buffer = buffer ?? throw new ArgumentNullException(nameof(buffer));
	}

	public byte[] Buffer { get; }

	public int Capacity => Buffer.Length;

	/// <summary>
	/// Throws when a message's limit would run past the end of the buffer.
	/// </summary>
	public void CheckLimit(int limit)
	{
		if (limit > Buffer.Length)
			throw new IndexOutOfRangeException($"limit={limit} is beyond capacity={Buffer.Length}");
	}

	public byte CharGet(int index) => Buffer[index];
	public void CharPut(int index, byte value) => Buffer[index] = value;

	public sbyte Int8Get(int index) => (sbyte)Buffer[index];
	public void Int8Put(int index, sbyte value) => Buffer[index] = (byte)value;

	public byte Uint8Get(int index) => Buffer[index];
	public void Uint8Put(int index, byte value) => Buffer[index] = value;

	public ushort Uint16GetLittleEndian(int index) => BinaryPrimitives.ReadUInt16LittleEndian(Buffer.AsSpan(index));
	public void Uint16PutLittleEndian(int index, ushort value) => BinaryPrimitives.WriteUInt16LittleEndian(Buffer.AsSpan(index), value);

	public int Int32GetLittleEndian(int index) => BinaryPrimitives.ReadInt32LittleEndian(Buffer.AsSpan(index));
	public void Int32PutLittleEndian(int index, int value) => BinaryPrimitives.WriteInt32LittleEndian(Buffer.AsSpan(index), value);

	public uint Uint32GetLittleEndian(int index) => BinaryPrimitives.ReadUInt32LittleEndian(Buffer.AsSpan(index));
	public void Uint32PutLittleEndian(int index, uint value) => BinaryPrimitives.WriteUInt32LittleEndian(Buffer.AsSpan(index), value);

	public long Int64GetLittleEndian(int index) => BinaryPrimitives.ReadInt64LittleEndian(Buffer.AsSpan(index));
	public void Int64PutLittleEndian(int index, long value) => BinaryPrimitives.WriteInt64LittleEndian(Buffer.AsSpan(index), value);

	public ulong Uint64GetLittleEndian(int index) => BinaryPrimitives.ReadUInt64LittleEndian(Buffer.AsSpan(index));
	public void Uint64PutLittleEndian(int index, ulong value) => BinaryPrimitives.WriteUInt64LittleEndian(Buffer.AsSpan(index), value);

	public double DoubleGetLittleEndian(int index) => BinaryPrimitives.ReadDoubleLittleEndian(Buffer.AsSpan(index));
	public void DoublePutLittleEndian(int index, double value) => BinaryPrimitives.WriteDoubleLittleEndian(Buffer.AsSpan(index), value);

	/// <summary>
	/// Copies up to <paramref name="length"/> bytes from <paramref name="index"/> into <paramref name="destination"/>;
	/// returns how many were copied.
	/// </summary>
	public int GetBytes(int index, byte[] destination, int offsetDestination, int length)
	{
		var count = Math.Min(length, Buffer.Length - index);
		Array.Copy(Buffer, index, destination, offsetDestination, count);
		return count;
	}

	/// <summary>
	/// Copies up to <paramref name="length"/> bytes of <paramref name="src"/> to <paramref name="index"/>;
	/// returns how many were copied.
	/// </summary>
	public int SetBytes(int index, byte[] src, int offset, int length)
	{
		var count = Math.Min(length, Buffer.Length - index);
		Array.Copy(src, offset, Buffer, index, count);
		return count;
	}

	public void Dispose()
	{
	}
}
