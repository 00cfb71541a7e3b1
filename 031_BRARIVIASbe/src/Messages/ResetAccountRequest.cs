// This part's codec of the simulation server's message ResetAccountRequest (template 48), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// A request to put an account back to a starting balance.
    /// </summary>
    public sealed class ResetAccountRequest
    {
        public const ushort BLOCK_LENGTH = 20;
        public const ushort TEMPLATE_ID = 48;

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

        public int AccountId
        {
            get => _buffer.Int32GetLittleEndian(_offset + 8);
            set => _buffer.Int32PutLittleEndian(_offset + 8, value);
        }

        public double Balance
        {
            get => _buffer.DoubleGetLittleEndian(_offset + 12);
            set => _buffer.DoublePutLittleEndian(_offset + 12, value);
        }

    }
}
