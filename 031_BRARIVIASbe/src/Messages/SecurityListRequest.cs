// This part's codec of the simulation server's message SecurityListRequest (template 20), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// A search for securities, by id or by code and exchange.
    /// </summary>
    public sealed class SecurityListRequest
    {
        public const ushort BLOCK_LENGTH = 48;
        public const ushort TEMPLATE_ID = 20;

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

        public long SecurityId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 8);
            set => _buffer.Int64PutLittleEndian(_offset + 8, value);
        }

        public const int CodeLength = 16;

        public int GetCode(byte[] dst, int dstOffset = 0)
        {
            // The text is padded with zero bytes to its field's size; the count is of the text's own bytes.
            var count = _buffer.GetBytes(_offset + 16, dst, dstOffset, CodeLength);
            var end = System.Array.IndexOf(dst, (byte)0, dstOffset, count);
            return end < 0 ? count : end - dstOffset;
        }

        public void SetCode(byte[] src, int srcOffset = 0)
        {
            _buffer.SetBytes(_offset + 16, src, srcOffset, System.Math.Min(CodeLength, src.Length - srcOffset));
        }

        public const int ExchangeLength = 16;

        public int GetExchange(byte[] dst, int dstOffset = 0)
        {
            // The text is padded with zero bytes to its field's size; the count is of the text's own bytes.
            var count = _buffer.GetBytes(_offset + 32, dst, dstOffset, ExchangeLength);
            var end = System.Array.IndexOf(dst, (byte)0, dstOffset, count);
            return end < 0 ? count : end - dstOffset;
        }

        public void SetExchange(byte[] src, int srcOffset = 0)
        {
            _buffer.SetBytes(_offset + 32, src, srcOffset, System.Math.Min(ExchangeLength, src.Length - srcOffset));
        }

    }
}
