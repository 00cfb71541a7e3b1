/*
 * Reads and writes a 16-byte request body directly inside a DirectBuffer: a long request id at
 * body offset 0 and a long contract id at body offset 8. A caller must first call WrapForEncode or
 * WrapForDecode. Those calls set the buffer, the body offset and Limit. After that, each field
 * property addresses the buffer at a fixed distance from that offset instead of holding its own
 * copy. The headerSize constructor allocates a fresh buffer with room for a header in front of the
 * body and wraps it for encoding.
 */
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Server.MarketData
{
    public sealed class LastTradeMarketDataRequestMessage : ISbeMessage
    {

        /// <summary>
        /// The body length in bytes: two 8-byte fields, RequestId at 0 to 7 and ContractId at 8 to
        /// 15.
        /// </summary>
        public const ushort Block_Length = (ushort)16;
        public const ushort Template_Id = (ushort)17;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly LastTradeMarketDataRequestMessage m_parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer m_buffer;
        private int m_offset;
        private int m_limit;
        private int m_actingBlockLength;
        private int m_actingVersion;

        public ushort BlockLength
        {
            get
            {
                return (ushort)16;
            }
        }

        public ushort TemplateId
        {
            get
            {
                return (ushort)17;
            }
        }

        public ushort SchemaId
        {
            get
            {
                return (ushort)1;
            }
        }

        public ushort SchemaVersion
        {
            get
            {
                return (ushort)1;
            }
        }

        public string SemanticType
        {
            get
            {
                return "";
            }
        }

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer
        {
            get
            {
                return this.m_buffer;
            }
        }

        public int Offset
        {
            get
            {
                return this.m_offset;
            }
        }

        public LastTradeMarketDataRequestMessage()
        {
            this.m_parentMessage = this;
        }

        public LastTradeMarketDataRequestMessage(int headerSize)
          : this()
        {
            // Allocates headerSize + 16 bytes and starts the body after the header. With
            // headerSize 8 the buffer is 24 bytes, RequestId sits at index 8, ContractId at 16,
            // and Limit becomes 24.
            this.WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + 16), headerSize);
        }



        /// <summary>
        /// Encoding uses this type's own block length and version, so Limit is always offset + 16
        /// after this call.
        /// </summary>
        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            this.m_buffer = buffer;
            this.m_offset = offset;
            this.m_actingBlockLength = (int)this.BlockLength;
            this.m_actingVersion = (int)this.SchemaVersion;
            this.Limit = offset + this.m_actingBlockLength;
        }

        /// <summary>
        /// Decoding takes the block length and version from the caller. Limit and Size follow that
        /// given length, while the fields are still read at fixed offsets 0 and 8.
        /// </summary>
        public void WrapForDecode(
          BRARIVIA.Core.Sbe.DirectBuffer buffer,
          int offset,
          int actingBlockLength,
          int actingVersion)
        {
            this.m_buffer = buffer;
            this.m_offset = offset;
            this.m_actingBlockLength = actingBlockLength;
            this.m_actingVersion = actingVersion;
            this.Limit = offset + this.m_actingBlockLength;
        }

        public int Size
        {
            get
            {
                return this.m_limit - this.m_offset;
            }
        }

        public int Limit
        {
            get
            {
                return this.m_limit;
            }
            set
            {
                // The new limit is passed to the buffer's CheckLimit before it is stored, so each
                // wrap call has its end position checked against that buffer.
                this.m_buffer.CheckLimit(value);
                this.m_limit = value;
            }
        }

        /// <summary>
        /// The null value is long.MinValue, one below RequestIdMinValue, so it falls outside the
        /// valid range. The property below reads and writes any long without comparing it to these
        /// constants.
        /// </summary>
        public const long RequestIdNullValue = -9223372036854775808;
        public const long RequestIdMinValue = -9223372036854775807;
        public const long RequestIdMaxValue = 9223372036854775807;

        public long RequestId
        {
            get
            {
                return this.m_buffer.Int64GetLittleEndian(this.m_offset);
            }
            set
            {
                this.m_buffer.Int64PutLittleEndian(this.m_offset, value);
            }
        }

        public const long ContractIdNullValue = -9223372036854775808;
        public const long ContractIdMinValue = -9223372036854775807;
        public const long ContractIdMaxValue = 9223372036854775807;

        public long ContractId
        {
            get
            {
                return this.m_buffer.Int64GetLittleEndian(this.m_offset + 8);
            }
            set
            {
                this.m_buffer.Int64PutLittleEndian(this.m_offset + 8, value);
            }
        }
    }
}
