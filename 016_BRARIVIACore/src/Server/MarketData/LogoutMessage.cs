/*
 * Reads and writes a one-byte logout body whose only field is a result code, held as a signed byte
 * and exposed as LogoutResultCodes. A wrap call must set the buffer, the offset and Limit before
 * ResultCode is used. Encoding fixes the block length at 1, while decoding takes the length
 * supplied by the caller.
 */
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Server.MarketData
{
    public sealed class LogoutMessage : ISbeMessage
    {

        /// <summary>
        /// One byte: the result code at body offset 0.
        /// </summary>
        public const ushort Block_Length = (ushort)1;
        public const ushort Template_Id = (ushort)3;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly LogoutMessage m_parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer m_buffer;
        private int m_offset;
        private int m_limit;
        private int m_actingBlockLength;
        private int m_actingVersion;

        public ushort BlockLength
        {
            get
            {
                return (ushort)1;
            }
        }

        public ushort TemplateId
        {
            get
            {
                return (ushort)3;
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

        public LogoutMessage()
        {
            this.m_parentMessage = this;
        }

        public LogoutMessage(int headerSize)
          : this()
        {
            // Allocates headerSize + 1 bytes. With headerSize 8 the result code sits at buffer
            // index 8 and Limit is 9.
            this.WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + 1), headerSize);
        }

        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            this.m_buffer = buffer;
            this.m_offset = offset;
            this.m_actingBlockLength = (int)this.BlockLength;
            this.m_actingVersion = (int)this.SchemaVersion;
            this.Limit = offset + this.m_actingBlockLength;
        }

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
            // If the caller passes an actingBlockLength above 1, Limit and Size cover those extra
            // bytes, although only the first byte is read here.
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
                // The buffer's CheckLimit sees the value before it is stored, so every wrap's end
                // position goes through that check.
                this.m_buffer.CheckLimit(value);
                this.m_limit = value;
            }
        }

        /// <summary>
        /// The code is written as one signed byte through an explicit sbyte cast. When read, that
        /// byte is cast back to LogoutResultCodes without validation, so any byte in the buffer
        /// yields an enum value even if no named member matches it.
        /// </summary>
        public LogoutResultCodes ResultCode
        {
            get
            {
                return (LogoutResultCodes)this.m_buffer.Int8Get(this.m_offset);
            }
            set
            {
                this.m_buffer.Int8Put(this.m_offset, (sbyte)value);
            }
        }
    }
}
