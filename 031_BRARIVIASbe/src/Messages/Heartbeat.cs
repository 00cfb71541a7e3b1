// This part's codec of the simulation server's message Heartbeat (template 10), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// A keep-alive with its request id.
    /// </summary>
    public sealed class Heartbeat
    {
        public const ushort BLOCK_LENGTH = 8;
        public const ushort TEMPLATE_ID = 10;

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

    }
}
