// This part's codec of the simulation server's message Logon (template 1), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// The client's sign-in: login and password as fixed texts, the heartbeat interval it asks for in seconds; the server answers with a Logon.
    /// </summary>
    public sealed class Logon
    {
        public const ushort BLOCK_LENGTH = 361;
        public const ushort TEMPLATE_ID = 1;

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

        public const int LoginLength = 180;

        public int GetLogin(byte[] dst, int dstOffset = 0)
        {
            // The text is padded with zero bytes to its field's size; the count is of the text's own bytes.
            var count = _buffer.GetBytes(_offset + 0, dst, dstOffset, LoginLength);
            var end = System.Array.IndexOf(dst, (byte)0, dstOffset, count);
            return end < 0 ? count : end - dstOffset;
        }

        public void SetLogin(byte[] src, int srcOffset = 0)
        {
            _buffer.SetBytes(_offset + 0, src, srcOffset, System.Math.Min(LoginLength, src.Length - srcOffset));
        }

        public const int PasswordLength = 180;

        public int GetPassword(byte[] dst, int dstOffset = 0)
        {
            // The text is padded with zero bytes to its field's size; the count is of the text's own bytes.
            var count = _buffer.GetBytes(_offset + 180, dst, dstOffset, PasswordLength);
            var end = System.Array.IndexOf(dst, (byte)0, dstOffset, count);
            return end < 0 ? count : end - dstOffset;
        }

        public void SetPassword(byte[] src, int srcOffset = 0)
        {
            _buffer.SetBytes(_offset + 180, src, srcOffset, System.Math.Min(PasswordLength, src.Length - srcOffset));
        }

        public byte HeartBtInt
        {
            get => _buffer.Uint8Get(_offset + 360);
            set => _buffer.Uint8Put(_offset + 360, value);
        }

    }
}
