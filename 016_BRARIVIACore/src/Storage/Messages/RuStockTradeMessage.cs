/*
 * Lays out a fixed 25-byte trade record in a DirectBuffer and reads or writes its fields in place,
 * little-endian, at fixed offsets from the wrapped start. Its layout is the first 25 bytes of
 * RuFutTradeMessage, ending after Volume with no OI field. An instance must be wrapped for encode
 * or decode before any property is used, because the parameterless constructor sets no buffer.
 */
#pragma warning disable 1591

using BRARIVIA.Core.Storage.Messages;
using System;

namespace BRARIVIA.Core.Storage.Messages
{
    using System;
    using Core.Sbe;

    public sealed class RuStockTradeMessage : ISbeMessage
    {
        /// <summary>
        /// 8 Id + 8 Time + 1 Type + 4 Price + 4 Volume = 25, so Volume occupies bytes 21 to 24 and
        /// the block ends right after it.
        /// </summary>
        public const ushort Block_Length = (ushort)25; 
		public const ushort Template_Id = (ushort)105; 
		public const ushort Schema_Id = (ushort)1; 
		public const ushort Schema_Version = (ushort)1;
		public const string Semantic_Type = ""; 
		
        private readonly RuStockTradeMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public const long IdNullValue = -9223372036854775808L;
        public const long IdMinValue  = -9223372036854775807L;
        public const long IdMaxValue  = 9223372036854775807L;
        
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue  = -9223372036854775807L;
        public const long TimeMaxValue  = 9223372036854775807L;
        
        /// <summary>
        /// Price and Volume treat uint.MaxValue as absent, so a real value of 4294967295 cannot be
        /// stored; the highest valid value is 4294967294.
        /// </summary>
        public const uint PriceNullValue = 4294967295U;
        public const uint PriceMinValue  = 0U;
        public const uint PriceMaxValue  = 4294967294U;
        
        public const uint VolumeNullValue = 4294967295U;
        public const uint VolumeMinValue  = 0U;
        public const uint VolumeMaxValue  = 4294967294U;
        

        public RuStockTradeMessage()
        {
            _parentMessage = this;
        }
        
        /// <summary>
        /// Allocates headerSize + 25 bytes and wraps at headerSize. For example, headerSize 8 gives
        /// a 33-byte buffer with Limit 33 and Size 25, and the first 8 bytes are left for the
        /// caller.
        /// </summary>
        public RuStockTradeMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength => Block_Length;
        
        public ushort TemplateId => Template_Id;
        
        public ushort SchemaId => Schema_Id;
        
        public ushort SchemaVersion => Schema_Version;
        
        public string SemanticType => Semantic_Type;
        
        public DirectBuffer DirectBuffer => _buffer;
        
        public int Offset => _offset;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }
        
        /// <summary>
        /// Limit follows the caller's actingBlockLength rather than 25, while every field keeps its
        /// fixed offset, so Size reports the caller's block length.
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
            get => _limit;
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        
        public long Id
        {
            get => _buffer.Int64GetLittleEndian(_offset + 0);
            set => _buffer.Int64PutLittleEndian(_offset + 0, value);
        }


        public long Time
        {
            get => _buffer.Int64GetLittleEndian(_offset + 8);
            set => _buffer.Int64PutLittleEndian(_offset + 8, value);
        }


        /// <summary>
        /// The byte at offset 16 is cast without validation, so codes outside TradeTypes come back
        /// as unnamed enum values.
        /// </summary>
        public TradeTypes Type
        {
            get => (TradeTypes)_buffer.Uint8Get(_offset + 16);
            set => _buffer.Uint8Put(_offset + 16, (byte)value);
        }


        public uint Price
        {
            get => _buffer.Uint32GetLittleEndian(_offset + 17);
            set => _buffer.Uint32PutLittleEndian(_offset + 17, value);
        }


        public uint Volume
        {
            get => _buffer.Uint32GetLittleEndian(_offset + 21);
            set => _buffer.Uint32PutLittleEndian(_offset + 21, value);
        }

    }
}
#pragma warning restore 1591
