// This part's codec of the simulation server's message SecurityListReject (template 25), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// A search the server refused, with its reason.
    /// </summary>
    public sealed class SecurityListReject
    {
        public const ushort BLOCK_LENGTH = 188;
        public const ushort TEMPLATE_ID = 25;

        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingVersion;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = SbeHelper.VERSION;
            Limit = offset + BLOCK_LENGTH;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = actingVersion;
            Limit = offset + actingBlockLength;
        }

        public int Size => _limit - _offset;

        public int Limit
        {
            get => _limit;
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public ulong RequestId
        {
            get => _buffer.Uint64GetLittleEndian(_offset + 0);
            set => _buffer.Uint64PutLittleEndian(_offset + 0, value);
        }

        public const int TextLength = 180;

        public int GetText(byte[] dst, int dstOffset = 0)
        {
            // The text is padded with zero bytes to its field's size; the count is of the text's own bytes.
            var count = _buffer.GetBytes(_offset + 8, dst, dstOffset, TextLength);
            var end = System.Array.IndexOf(dst, (byte)0, dstOffset, count);
            return end < 0 ? count : end - dstOffset;
        }

        public void SetText(byte[] src, int srcOffset = 0)
        {
            _buffer.SetBytes(_offset + 8, src, srcOffset, System.Math.Min(TextLength, src.Length - srcOffset));
        }

    }
}
