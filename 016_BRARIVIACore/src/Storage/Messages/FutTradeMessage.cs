/*
 * Reads and writes one 17-byte trade record in place inside a shared DirectBuffer, holding only
 * the buffer, an offset and the record's end. A caller must first wrap a buffer position through
 * WrapForEncode, WrapForDecode or the headerSize constructor; until then _buffer is null and every
 * field access throws. Each property then reads or writes its bytes at that offset plus a fixed
 * displacement. Limit marks where any following data may go.
 */
#pragma warning disable 1591

namespace BRARIVIA.Core.Storage.Messages
{
    using System;
    using BRARIVIA.Core.Sbe;
    
    public sealed class FutTradeMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)17;
        public const ushort Template_Id = (ushort)101;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly FutTradeMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;
        
        public FutTradeMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Allocates headerSize + 17 bytes and wraps just past the header: headerSize 8 gives a
        /// 25-byte buffer, fields at bytes 8 to 24, and Limit 25.
        /// </summary>
        public FutTradeMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }
        
        public ushort BlockLength => (ushort)17;
        
        public ushort TemplateId => (ushort)101;
        
        public ushort SchemaId => (ushort)1;
        
        public ushort SchemaVersion => (ushort)1;
        
        public string SemanticType => "";
        
        public DirectBuffer DirectBuffer => _buffer;
        
        public int Offset => _offset;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = (int)BlockLength;
            _actingVersion = (int)SchemaVersion;
            Limit = offset + _actingBlockLength;
        }
            
        /// <summary>
        /// The caller's block length only moves Limit and Size, while the fields keep their fixed
        /// offsets: offset 8 with actingBlockLength 20 gives Limit 28 and Size 20.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size => _limit - _offset;
                    
        public int Limit
        {
            get
            {
                return _limit;
            }
            
            set
            {
                // _limit changes only after CheckLimit has returned for the new value.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        
        
        /// <summary>
        /// The lowest long is reserved as the null marker, so real times start one above it; the
        /// setter does not enforce this range.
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
        
        
        public TradeTypes Type
        {
            get
            {
                return (TradeTypes)_buffer.Uint8Get(_offset + 8);
            }
            set
            {
                _buffer.Uint8Put(_offset + 8, (byte)value);
            }
        }
        
        
        /// <summary>
        /// Unsigned fields reserve the highest value as null instead, so real prices stop at
        /// 4294967294.
        /// </summary>
        public const uint PriceNullValue = 4294967295u;
        public const uint PriceMinValue = 0u;
        public const uint PriceMaxValue = 4294967294u;
        public uint Price
        {
            get
            {
                // Offset 9 follows the one-byte Type directly, so fields are packed without
                // alignment padding.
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
        
    }
}
#pragma warning restore 1591
