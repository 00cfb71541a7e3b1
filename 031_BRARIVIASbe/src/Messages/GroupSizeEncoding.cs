// The four-byte header of a repeated group (entry block length, entry count): the same as 016's
// BRARIVIA.Core.Sbe.Messages.GroupSizeEncoding, over this part's DirectBuffer.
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

        public ushort NumInGroup
        {
            get => _buffer.Uint16GetLittleEndian(_offset + 2);
            set => _buffer.Uint16PutLittleEndian(_offset + 2, value);
        }
    }
}
