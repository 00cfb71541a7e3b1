namespace BRARIVIA.Core.Storage.DataStorage;

internal static class BufferConverter
{
    /// <summary>
    /// Writes <paramref name="value"/> into the first four bytes of <paramref name="buffer"/>, in
    /// the byte order that the storage reads its numbers back with (BitConverter's).
    /// </summary>
    public static void ToByteArray(byte[] buffer, int value) => BitConverter.TryWriteBytes(buffer, value);
}
