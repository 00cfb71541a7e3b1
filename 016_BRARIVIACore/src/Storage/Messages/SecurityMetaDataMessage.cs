/*
 * Lays out a fixed 16-byte block of two little-endian doubles in a DirectBuffer, tick size at
 * offset 0 and lot size at offset 8, and reads or writes them in place. As with the trade records,
 * an instance must be wrapped for encode or decode before its properties are used. Limit marks the
 * end of the block.
 */
#pragma warning disable 1591

using BRARIVIA.Core.Storage.Messages;

namespace BRARIVIA.Core.Storage.Messages
{
    using Core.Sbe;

    public sealed class SecurityMetaDataMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)16; 
		public const ushort Template_Id = (ushort)90; 
		public const ushort Schema_Id = (ushort)1; 
		public const ushort Schema_Version = (ushort)1;
		public const string Semantic_Type = ""; 
		
        private readonly SecurityMetaDataMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        /// <summary>
        /// Null is NaN, and NaN never equals anything, itself included, so a test like TickSize ==
        /// TickSizeNullValue is always false; double.IsNaN is the check that works.
        /// </summary>
        public const double TickSizeNullValue = double.NaN;
        /// <summary>
        /// 4.9E-324 is the smallest positive double, so zero and negative sizes fall outside the
        /// declared range.
        /// </summary>
        public const double TickSizeMinValue  = 4.9E-324D;
        public const double TickSizeMaxValue  = 1.7976931348623157E308D;
        
        public const double LotSizeNullValue = double.NaN;
        public const double LotSizeMinValue  = 4.9E-324D;
        public const double LotSizeMaxValue  = 1.7976931348623157E308D;
        

        public SecurityMetaDataMessage()
        {
            _parentMessage = this;
        }
        
        /// <summary>
        /// Allocates headerSize + 16 bytes and wraps at headerSize. For example, headerSize 8 gives
        /// a 24-byte buffer with Limit 24 and Size 16.
        /// </summary>
        public SecurityMetaDataMessage(int headerSize) : this()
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
        /// Limit is offset plus the caller's actingBlockLength, while both doubles stay at offsets
        /// 0 and 8 whatever that length is.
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
        
        public double TickSize
        {
            get => _buffer.DoubleGetLittleEndian(_offset + 0);
            set => _buffer.DoublePutLittleEndian(_offset + 0, value);
        }


        public double LotSize
        {
            get => _buffer.DoubleGetLittleEndian(_offset + 8);
            set => _buffer.DoublePutLittleEndian(_offset + 8, value);
        }

    }
}
#pragma warning restore 1591
