/* Generated SBE (Simple Binary Encoding) message codec */
#pragma warning disable 1591

namespace BRARIVIA.Sbe.Messages
{
    /// <summary>
    /// Reads and writes one fixed-size 189-byte market data request reject block in place inside a
    /// DirectBuffer, with no copy into object state. A caller first calls WrapForEncode or
    /// WrapForDecode to bind a buffer and start offset. The field accessors then read or write
    /// little-endian values at fixed offsets from that start: RequestId is 8 bytes at 0, Reason is
    /// 1 byte at 8, and Text is 180 bytes at 9, so 8 + 1 + 180 = 189 = BlockLength. Calling any
    /// accessor before wrapping dereferences a null buffer.
    /// </summary>
    public sealed class MarketDataRequestReject
    {
        public const ushort BlockLength = (ushort)189;
        public const ushort TemplateId = (ushort)24;
        public const ushort BLOCK_LENGTH = BlockLength, TEMPLATE_ID = TemplateId; // the names the connector reads them by
        public const ushort SchemaId = (ushort)1;
        public const ushort Schema_Version = (ushort)6;
        public const string SemanticType = "";

        private readonly MarketDataRequestReject parentMessage;
        private BRARIVIA.Sbe.Base.DirectBuffer buffer;
        private int offset;
        /// <summary>
        /// On encode this is always BlockLength. On decode it is whatever length the caller
        /// supplies, so Limit and Size follow the sender's block, not this schema's 189.
        /// </summary>
        private int actingBlockLength;
        private int actingVersion;

        public MarketDataRequestReject()
        {
            parentMessage = this;
        }

        public int Offset { get { return offset; } }

        /// <summary>
        /// Positions Limit just past the fixed block, e.g. offset 100 gives Limit 289, so anything
        /// written after this message starts there.
        /// </summary>
        public void WrapForEncode(BRARIVIA.Sbe.Base.DirectBuffer buffer, int offset)
        {
            this.buffer = buffer;
            this.offset = offset;
            actingBlockLength = BlockLength;
            actingVersion = Schema_Version;
            Limit = offset + actingBlockLength;
        }

        /// <summary>
        /// The caller must pass the block length and version read from the message header. Field
        /// offsets stay fixed, only Limit moves.
        /// </summary>
        public void WrapForDecode(BRARIVIA.Sbe.Base.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this.buffer = buffer;
            this.offset = offset;
            this.actingBlockLength = actingBlockLength;
            this.actingVersion = actingVersion;
            Limit = offset + actingBlockLength;
        }

        /// <summary>
        /// Right after a wrap this equals actingBlockLength, e.g. 189 when encoding.
        /// </summary>
        public int Size
        {
            get
            {
                return Limit - offset;
            }
        }

        private int limit;

        public int Limit
        {
            get
            {
                return limit;
            }

            // Every new limit goes through buffer.CheckLimit before being stored, so both wrap
            // methods route their end position through that check.
            set
            {
                buffer.CheckLimit(value);
                limit = value;
            }
        }

        
        public const int RequestIdId = 1;

        public static string RequestIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "nanosecond";
                case MetaAttribute.SemanticType: return "";
            }

            return string.Empty;
        }

        /// <summary>
        /// ulong.MaxValue marks an absent RequestId, which is why the maximum valid value is one
        /// less.
        /// </summary>
        public const ulong RequestIdNullValue = 18446744073709551615UL;
        public const ulong RequestIdMinValue = 0UL;
        public const ulong RequestIdMaxValue = 18446744073709551614UL;

        public ulong RequestId
        {
            get
            {
                return buffer.Uint64GetLittleEndian(offset + 0);
            }
            set
            {
                buffer.Uint64PutLittleEndian(offset + 0, value);
            }
        }

        
        public const int ReasonId = 2;

        public static string ReasonMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "nanosecond";
                case MetaAttribute.SemanticType: return "";
            }

            return string.Empty;
        }

        /// <summary>
        /// A single raw byte is cast to the enum, so a byte with no matching MDReqRejReason member
        /// still comes back as that numeric value.
        /// </summary>
        public MDReqRejReason Reason
        {
            get
            {
                return (MDReqRejReason)buffer.Uint8Get(offset + 8);
            }
            set
            {
                buffer.Uint8Put(offset + 8, (byte)value);
            }
        }

        
        public const int TextId = 3;

        public static string TextMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "nanosecond";
                case MetaAttribute.SemanticType: return "";
            }

            return string.Empty;
        }

        public const byte TextNullValue = (byte)0;
        public const byte TextMinValue = (byte)32;
        public const byte TextMaxValue = (byte)126;
        public const int TextLength = 180;
        public const string TextCharacterEncoding = "UTF-8";


        /// <summary>
        /// Valid indexes run from 0 to 179. Each character is one byte, so index 5 reads buffer
        /// position offset + 14.
        /// </summary>
        public byte GetText(int index)
        {
            if (index < 0 || index >= 180)
            {
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);
            }

            return buffer.CharGet(offset + 9 + (index * 1));
        }

        public void SetText(int index, byte value)
        {
            if (index < 0 || index >= 180)
            {
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);
            }

            buffer.CharPut(offset + 9 + (index * 1), value);
        }

        /// <summary>
        /// Always copies all 180 bytes, padding included, and returns 180. The destination needs
        /// 180 bytes from dstOffset, so a 200-byte array allows dstOffset from 0 to 20.
        /// </summary>
        public int GetText(byte[] dst, int dstOffset = 0)
        {
            if (dstOffset < 0 || dstOffset > (dst.Length - 180))
            {
                throw new System.IndexOutOfRangeException("Copy will go out of range: dstOffset=" + dstOffset);
            }

            buffer.GetBytes(offset + 9, dst, dstOffset, 180);
            return 180;
        }

        /// <summary>
        /// Overwrites all 180 Text bytes from src. A shorter string must be padded by the caller to
        /// fill the whole range.
        /// </summary>
        public void SetText(byte[] src, int srcOffset)
        {
            if (srcOffset < 0 || srcOffset > (src.Length - 180))
            {
                throw new System.IndexOutOfRangeException("Copy will go out of range: srcOffset=" + srcOffset);
            }

            buffer.SetBytes(offset + 9, src, srcOffset, 180);
        }
    }
}
