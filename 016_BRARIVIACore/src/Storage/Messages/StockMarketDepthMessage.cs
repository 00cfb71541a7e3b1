    /*
     * Reads and writes a market-depth record in place over a DirectBuffer as one packed 18-byte
     * fixed block with no repeating groups. The layout is a little-endian 64-bit Time at 0, a
     * one-byte Type at 8, a 32-bit Price at 9, a 32-bit Volume at 13 and a one-byte Ecn at 17.
     * Wrapping records the start offset and sets Limit just past the block. The field accessors
     * read and write at fixed offsets from that start, so a wrap must come before any field is
     * touched.
     */
    using BRARIVIA.Core.Sbe;
    
namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class StockMarketDepthMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)18;
        public const ushort Template_Id = (ushort)132;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";
        private readonly StockMarketDepthMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public StockMarketDepthMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Sizes the buffer for the header plus the block only; headerSize 8 gives 26 bytes, with
        /// the block at 8–25 and Limit 26.
        /// </summary>
        public StockMarketDepthMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + 18), headerSize);
        }

        public DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        public int Offset
        {
            get { return _offset; }
        }

        /// <summary>
        /// Always uses this schema's 18-byte length and version 1, whatever the buffer holds.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Limit follows the sender's block length, which can exceed 18, so a longer block is
        /// skipped whole while the fields stay at offsets 0–17.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset,
            int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// With no groups, this equals the acting block length once wrapped, which is 18 when
        /// encoding.
        /// </summary>
        public int Size
        {
            get
            {
                return _limit - _offset;
            }
        }

        public int Limit
        {
            get
            {
                return _limit;
            }

            // Every Limit change passes through the buffer's CheckLimit before being stored.
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        /// <summary>
        /// The accessors do not apply these null, min and max constants; they move raw values.
        /// </summary>
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue = -9223372036854775807L;
        public const long TimeMaxValue = 9223372036854775807L;

        
        public long Time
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

        
        public MarketDepthTypes Type
        {
            get
            {
                // The byte is cast unchecked, so an undefined byte gives an enum value with no
                // named member.
                return (MarketDepthTypes)_buffer.Uint8Get(_offset + 8);
            }
            set
            {
                _buffer.Uint8Put(_offset + 8, (byte)value);
            }
        }
        public const uint PriceNullValue = 4294967295u;
        public const uint PriceMinValue = 0u;
        public const uint PriceMaxValue = 4294967294u;

        
        public uint Price
        {
            get
            {
                // Price and Volume are unaligned 4-byte little-endian values packed directly after
                // the one-byte Type, with no padding.
                return _buffer.Uint32GetLittleEndian(_offset + 9);
            }
            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 9, value);
            }
        }
        public const uint VolumeNullValue = 4294967295u;
        public const uint VolumeMinValue = 0u;
        public const uint VolumeMaxValue = 4294967294u;

        
        public uint Volume
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 13);
            }
            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 13, value);
            }
        }
        public const byte EcnNullValue = (byte)255;
        public const byte EcnMinValue = (byte)0;
        public const byte EcnMaxValue = (byte)254;

        
        public byte Ecn
        {
            get
            {
                return _buffer.Uint8Get(_offset + 17);
            }
            set
            {
                _buffer.Uint8Put(_offset + 17, value);
            }
        }
        

        

        public ushort BlockLength
        {
            get
            {
                return (ushort)18;
            }
        }

        

        public ushort TemplateId
        {
            get
            {
                return (ushort)132;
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
    }
}
