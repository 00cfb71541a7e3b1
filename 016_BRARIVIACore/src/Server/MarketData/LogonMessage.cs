/*
 * Maps a 32-byte logon body onto a DirectBuffer. The body's only field is a fixed-length US-ASCII
 * session id. One of the wrap methods must run first to set the buffer, the body offset and Limit,
 * and every accessor then addresses bytes relative to that offset. The session id can be handled
 * one character at a time through the indexed getter and setter, or as a block copy to and from a
 * byte array. Each of these paths checks its own index or length before it touches the buffer.
 */
using System;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Server.MarketData
{
    public sealed class LogonMessage : ISbeMessage
    {

        /// <summary>
        /// The block is exactly the 32-byte session id, which starts at body offset 0.
        /// </summary>
        public const ushort Block_Length = (ushort)32;
        public const ushort Template_Id = (ushort)2;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly LogonMessage m_parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer m_buffer;
        private int m_offset;
        private int m_limit;
        private int m_actingBlockLength;
        private int m_actingVersion;

        public ushort BlockLength
        {
            get
            {
                return (ushort)32;
            }
        }

        public ushort TemplateId
        {
            get
            {
                return (ushort)2;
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

        public LogonMessage()
        {
            this.m_parentMessage = this;
        }

        public LogonMessage(int headerSize)
          : this()
        {
            // The buffer is headerSize + 32 bytes, and the session id begins right after the
            // header bytes.
            this.WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + 32), headerSize);
        }

        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            this.m_buffer = buffer;
            this.m_offset = offset;
            this.m_actingBlockLength = (int)this.BlockLength;
            this.m_actingVersion = (int)this.SchemaVersion;
            this.Limit = offset + this.m_actingBlockLength;
        }

        /// <summary>
        /// Limit becomes offset + actingBlockLength as given, so Size reports the caller's block
        /// length rather than 32.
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
                this.m_buffer.CheckLimit(value);
                this.m_limit = value;
            }
        }

        /// <summary>
        /// 0 marks a null character, and 32 to 126 is the printable ASCII range. The accessors
        /// below check only indexes and offsets, not these character values.
        /// </summary>
        public const byte SessionIdNullValue = 0;
        public const byte SessionIdMinValue = 32;
        public const byte SessionIdMaxValue = 126;
        public const int SessionIdLength = 32;
        public const string SessionIdCharacterEncoding = "US-ASCII";

        public byte GetSessionId(int index)
        {
            // Valid indexes are 0 to 31, one for each byte of the field. The index is added to the
            // body offset to find the buffer position.
            if (index < 0 || index >= 32)
                throw new IndexOutOfRangeException("index out of range: index=" + index.ToString());
            return this.m_buffer.CharGet(this.m_offset + index);
        }


        public void SetSessionId(int index, byte value)
        {
            if (index < 0 || index >= 32)
                throw new IndexOutOfRangeException("index out of range: index=" + index.ToString());
            this.m_buffer.CharPut(this.m_offset + index, value);
        }


        public int GetSessionId(byte[] dst, int dstOffset)
        {
            // The destination must have 32 bytes free from dstOffset on; with a 40-byte array,
            // offsets 0 to 8 pass. The whole 32-byte field is copied every time, and 32 is
            // returned.
            if (dstOffset < 0 || dstOffset > dst.Length - 32)
                throw new IndexOutOfRangeException("Copy will go out of range: offset=" + dstOffset.ToString());
            this.m_buffer.GetBytes(this.m_offset, dst, dstOffset, 32);
            return 32;
        }


        public void SetSessionId(byte[] src, int srcOffset = 0)
        {
            // srcOffset may equal src.Length, in which case zero bytes are copied.
            if (srcOffset < 0 || srcOffset > src.Length)
                throw new IndexOutOfRangeException("Copy will go out of range: offset=" + srcOffset.ToString());
            // The size check applies to the whole array length, not to the bytes that remain after
            // srcOffset.
            if (src.Length > 32)
                throw new ArgumentOutOfRangeException($"String too large for copy: byte length={src.Length}");
            // Copies src.Length - srcOffset bytes to the start of the field. For a 10-byte array
            // with srcOffset 2 that is 8 bytes, and bytes 8 to 31 of the field are not written by
            // this call.
            this.m_buffer.SetBytes(this.m_offset, src, srcOffset, src.Length - srcOffset);
        }
    }
}
