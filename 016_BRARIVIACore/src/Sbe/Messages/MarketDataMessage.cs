/*
 * Reads and writes an 18-byte block of little-endian values in place in a DirectBuffer: a request
 * id, a contract id and two one-byte enum values. A caller first binds the object to a buffer and
 * byte offset with WrapForEncode or WrapForDecode, or uses the headerSize constructor. Each
 * property accessor then reads or writes at _offset plus a fixed position. Both wrap methods set
 * Limit to the end of the block, so Size reports how many bytes the message covers. The headerSize
 * constructor allocates its own buffer and leaves headerSize bytes in front of the block.
 */
using Org.SbeTool.Sbe.Dll;

namespace BRARIVIA.Core.Sbe.Messages
{
    public sealed class MarketDataMessage : ISbeMessage
    {
        /// <summary>
        /// Byte length of the block: 8 (RequestId) + 8 (ContractId) + 1 (IsSubscribe) + 1
        /// (SubscriptionType) = 18, so the property offsets below must stay consistent with this
        /// sum.
        /// </summary>
        public const ushort Block_Length = 18;
        public const ushort Template_Id = 20;
        public const ushort Schema_Id = 1;
        public const ushort Schema_Version = 5;
        public const string Semantic_Type = "";


        private readonly MarketDataMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;


        /// <summary>
        /// The null marker is long.MinValue, which is why the valid range starts one above it. The
        /// accessors never compare against it, so callers must check for it themselves.
        /// </summary>
        public const long RequestIdNullValue = -9223372036854775808L;
        
        public const long RequestIdMinValue = -9223372036854775807L;
        
        public const long RequestIdMaxValue = 9223372036854775807L;

        public const long ContractIdNullValue = -9223372036854775808L;
        
        public const long ContractIdMinValue = -9223372036854775807L;
        
        public const long ContractIdMaxValue = 9223372036854775807L;

        public MarketDataMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Example: headerSize 8 gives a 26-byte buffer wrapped at offset 8, with Limit 26 and Size
        /// 18, and bytes 0 to 7 are left free in front of the block.
        /// </summary>
        public MarketDataMessage(
            int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get { return Block_Length; }
        }

        public ushort TemplateId
        {
            get { return Template_Id; }
        }

        public ushort SchemaId
        {
            get { return Schema_Id; }
        }

        public ushort SchemaVersion
        {
            get { return Schema_Version; }
        }
        
        public string SemanticType
        {
            get { return Semantic_Type; }
        }

        public DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        public int Offset
        {
            get { return _offset; }
        }

        public void WrapForEncode(
            DirectBuffer buffer,
            int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = Block_Length;
            _actingVersion = Schema_Version;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Unlike WrapForEncode, this takes the block length and version from the caller, so Limit
        /// can end before or after the 18 bytes this class knows about, while field offsets stay
        /// fixed.
        /// </summary>
        public void WrapForDecode(
            DirectBuffer buffer,
            int offset,
            int actingBlockLength,
            int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            get
            {
                return _limit - _offset;
            }
        }

        /// <summary>
        /// The setter runs the buffer's CheckLimit before storing, so a wrap whose end would pass
        /// the buffer's capacity fails before _limit changes.
        /// </summary>
        public int Limit
        {
            get
            {
                return _limit;
            }
            
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }


        public long RequestId
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 0, value);
            }
        }

        public long ContractId
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 8);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 8, value);
            }
        }

        /// <summary>
        /// Stored as one raw byte cast to the enum, so a byte with no matching enum member comes
        /// back as an unnamed enum value rather than being rejected.
        /// </summary>
        public SbeBooleanTypes IsSubscribe
        {
            get
            {
                return (SbeBooleanTypes)_buffer.Uint8Get(_offset + 16);
            }
            set
            {
                _buffer.Uint8Put(_offset + 16, (byte)value);
            }
        }

        public SbeMarketDataSubscriptionTypes SubscriptionType
        {
            get
            {
                return (SbeMarketDataSubscriptionTypes)_buffer.Uint8Get(_offset + 17);
            }
            set
            {
                _buffer.Uint8Put(_offset + 17, (byte)value);
            }
        }

    }
}
