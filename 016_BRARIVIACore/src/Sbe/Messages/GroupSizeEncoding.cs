namespace BRARIVIA.Core.Sbe.Messages
{
    /// <summary>
    /// Four-byte header of a repeated group in the messages: the entry block length and the entry
    /// count, each a little-endian ushort.
    /// </summary>
    public sealed class GroupSizeEncoding
    {
        public const int Message_Size = 4;

        private DirectBuffer _buffer;
        private int _offset;
        private int _actingVersion;

        public void Wrap(DirectBuffer buffer, int offset, int actingVersion)
        {
            _offset = offset;
            _actingVersion = actingVersion;
            _buffer = buffer;
        }

        public int Size => Message_Size;

        public ushort BlockLength
        {
            get => _buffer.Uint16GetLittleEndian(_offset + 0);
            set => _buffer.Uint16PutLittleEndian(_offset + 0, value);
        }

        public ushort NumInGroup
        {
            get => _buffer.Uint16GetLittleEndian(_offset + 2);
            set => _buffer.Uint16PutLittleEndian(_offset + 2, value);
        }
    }
}
