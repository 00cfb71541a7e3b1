namespace BRARIVIA.Core.Sbe
{
    /// <summary>
    /// Five-byte header: the block length as a little-endian ushort, then the template id, the
    /// schema id and the version, one byte each.
    /// </summary>
    public sealed class LongMessageHeader : ISbeMessageHeader
    {
        public const int Message_Size = 5;

        private DirectBuffer _buffer;
        private int _offset;

        public int Size => Message_Size;

        public ushort BlockLength
        {
            get => _buffer.Uint16GetLittleEndian(_offset + 0);
            set => _buffer.Uint16PutLittleEndian(_offset + 0, value);
        }

        public byte TemplateId
        {
            get => _buffer.Uint8Get(_offset + 2);
            set => _buffer.Uint8Put(_offset + 2, value);
        }

        public byte SchemaId
        {
            get => _buffer.Uint8Get(_offset + 3);
            set => _buffer.Uint8Put(_offset + 3, value);
        }

        public byte Version
        {
            get => _buffer.Uint8Get(_offset + 4);
            set => _buffer.Uint8Put(_offset + 4, value);
        }

        public void Wrap(DirectBuffer buffer, int offset)
        {
            _offset = offset;
            _buffer = buffer;
        }
    }
}
