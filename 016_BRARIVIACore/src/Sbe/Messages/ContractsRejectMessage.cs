/*
 * Reads and writes a contracts reject reply in place in a DirectBuffer as one fixed 189-byte SBE
 * block with no repeating groups. The block holds RequestId at bytes 0–7, a one-byte Reason at 8,
 * and 180 bytes of ASCII text at 9–188. Wrapping sets Limit to the end of that block, and every
 * accessor reads or writes at a fixed distance from the wrapped offset.
 */
using System;
using System.Text;

#pragma warning disable 1591

namespace BRARIVIA.Core.Sbe.Messages
{
    public sealed class ContractsRejectMessage : ISbeMessage
    {
        /// <summary>
        /// 8 bytes of RequestId, plus 1 byte of Reason, plus 180 bytes of text.
        /// </summary>
        public const ushort Block_Length = (ushort)189;
        public const ushort Template_Id = (ushort)13;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)5;
        public const string Semantic_Type = "";

        private readonly ContractsRejectMessage parentMessage_;
        private DirectBuffer buffer_;
        private int offset_;
        private int limit_;
        private int actingBlockLength_;
        private int actingVersion_;

        public ContractsRejectMessage()
        {
            parentMessage_ = this;
        }

        public ContractsRejectMessage(int headerSize)
            : this()
        {
            // The buffer holds exactly the caller's header space plus the 189-byte block, so
            // wrapping at headerSize just fits.
            WrapForEncode(new DirectBuffer(headerSize + 189), headerSize);
        }

        public ushort BlockLength => (ushort)189;

        public ushort TemplateId => (ushort)13;

        public ushort SchemaId => (ushort)1;

        public ushort SchemaVersion => (ushort)5;

        public string SemanticType
        {
            get { return ""; }
        }

        public DirectBuffer DirectBuffer
        {
            get { return buffer_; }
        }

        public int Offset
        {
            get { return offset_; }
        }

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            buffer_ = buffer;
            offset_ = offset;
            actingBlockLength_ = BlockLength;
            actingVersion_ = SchemaVersion;
            Limit = offset + actingBlockLength_;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            buffer_ = buffer;
            offset_ = offset;
            actingBlockLength_ = actingBlockLength;
            actingVersion_ = actingVersion;
            // On decode Limit follows the sender's block length, so Size reports that length
            // rather than 189.
            Limit = offset + actingBlockLength_;
        }

        public int Size
        {
            get
            {
                return limit_ - offset_;
            }
        }

        public int Limit
        {
            get
            {
                return limit_;
            }

            set
            {
                buffer_.CheckLimit(value);
                limit_ = value;
            }
        }
        
        public const long RequestIdNullValue = -9223372036854775808L;

        public const long RequestIdMinValue = -9223372036854775807L;

        public const long RequestIdMaxValue = 9223372036854775807L;

        public long RequestId
        {
            get
            {
                return buffer_.Int64GetLittleEndian(offset_ + 0);
            }

            set
            {
                buffer_.Int64PutLittleEndian(offset_ + 0, value);
            }
        }


        public SbeMarketDataRejectReasons Reason
        {
            get
            {
                // The stored byte is cast straight to the enum, so a value the enum does not
                // define comes back unchanged.
                return (SbeMarketDataRejectReasons)buffer_.Uint8Get(offset_ + 8);
            }
            set
            {
                buffer_.Uint8Put(offset_ + 8, (byte)value);
            }
        }
        public const byte TextNullValue = (byte)0;

        /// <summary>
        /// Printable ASCII bounds; the text setters copy bytes without checking them against these.
        /// </summary>
        public const byte TextMinValue = (byte)32;

        public const byte TextMaxValue = (byte)126;

        public const int TextLength = 180;

        public byte GetText(int index)
        {
            if (index < 0 || index >= TextLength)
            {
                throw new IndexOutOfRangeException("index out of range: index=" + index);
            }

            // One byte per character, so index i maps to buffer position offset + 9 + i.
            return (byte)buffer_.CharGet(offset_ + 9 + (index * 1));
        }

        public void SetText(int index, byte value)
        {
            if (index < 0 || index >= TextLength)
            {
                throw new IndexOutOfRangeException("index out of range: index=" + index);
            }

            buffer_.CharPut(offset_ + 9 + (index * 1), (byte)value);
        }

        public int GetText(byte[] dst, int dstOffset)
        {
            // All 180 bytes are always copied, so dst needs that much room past dstOffset; e.g. a
            // 200-byte dst allows dstOffset 0 through 20.
            if (dstOffset < 0 || dstOffset > (dst.Length - TextLength))
            {
                throw new IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
            }

            buffer_.GetBytes(offset_ + 9, dst, dstOffset, TextLength);
            return TextLength;
        }

        public const string TextCharacterEncoding = "US-ASCII";

        public void SetText(byte[] src, int srcOffset = 0)
        {
            if (srcOffset < 0 || srcOffset > src.Length)
            {
                throw new IndexOutOfRangeException("srcOffset out of range for copying: offset=" + srcOffset);
            }
#pragma warning disable 1591

            // The check uses the whole src length rather than the count copied, so any src longer
            // than 180 bytes is refused whatever srcOffset is.
            if (src.Length > TextLength)
            {
                throw new ArgumentOutOfRangeException($"src.Length: {src.Length} > {TextLength}");
            }
            // Copies src.Length - srcOffset bytes to the start of the text, and the text bytes
            // after them keep their earlier contents; e.g. 10 bytes from srcOffset 4 write
            // positions 0–5 and leave 6–179 as they were.
            buffer_.SetBytes(offset_ + 9, src, srcOffset, src.Length - srcOffset);
#pragma warning restore 1591
        }
    }
}

#pragma warning restore 1591
