// The header of a repeated group: the entry block length (two bytes), then the entry count in one byte (the groups
// beside it write NumInGroup as a byte and reserve three bytes for it); 016's has the same fields over two bytes each.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    public sealed class GroupSizeEncoding
    {
        private DirectBuffer _buffer;
        private int _offset;
        private int _actingVersion;

        public void Wrap(DirectBuffer buffer, int offset, int actingVersion)
        {
            _offset = offset;
            _actingVersion = actingVersion;
            _buffer = buffer;
        }

        public ushort BlockLength
        {
            get => _buffer.Uint16GetLittleEndian(_offset + 0);
            set => _buffer.Uint16PutLittleEndian(_offset + 0, value);
        }

        public byte NumInGroup
        {
            get => _buffer.Uint8Get(_offset + 2);
            set => _buffer.Uint8Put(_offset + 2, value);
        }
    }
}
