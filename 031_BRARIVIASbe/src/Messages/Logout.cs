// This part's codec of the simulation server's message Logout (template 2), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// The end of a session, with its reason as a fixed text (none for a requested end).
    /// </summary>
    public sealed class Logout
    {
        public const ushort BLOCK_LENGTH = 180;
        public const ushort TEMPLATE_ID = 2;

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

        public const int TextLength = 180;

        public int GetText(byte[] dst, int dstOffset = 0)
        {
            // The text is padded with zero bytes to its field's size; the count is of the text's own bytes.
            var count = _buffer.GetBytes(_offset + 0, dst, dstOffset, TextLength);
            var end = System.Array.IndexOf(dst, (byte)0, dstOffset, count);
            return end < 0 ? count : end - dstOffset;
        }

        public void SetText(byte[] src, int srcOffset = 0)
        {
            _buffer.SetBytes(_offset + 0, src, srcOffset, System.Math.Min(TextLength, src.Length - srcOffset));
        }

    }
}
