/*
 * Lays out a fixed 29-byte trade record in a DirectBuffer and reads or writes its fields in place,
 * little-endian, at fixed offsets from the wrapped start. An instance keeps no field values of its
 * own. WrapForEncode or WrapForDecode points it at a buffer position, and from then on each
 * property goes straight to the buffer. The parameterless constructor leaves no buffer, so a Wrap
 * call must come before any field access.
 */
#pragma warning disable 1591

using BRARIVIA.Core.Storage.Messages;
using System;

namespace BRARIVIA.Core.Storage.Messages
{
    using System;
    using Core.Sbe;

    public sealed class RuFutTradeMessage : ISbeMessage
    {
        /// <summary>
        /// The field widths add up to this: 8 Id + 8 Time + 1 Type + 4 Price + 4 Volume + 4 OI =
        /// 29. Any change to a field's width or offset below must keep this constant in step.
        /// </summary>
        public const ushort Block_Length = (ushort)29; 
		public const ushort Template_Id = (ushort)104; 
		public const ushort Schema_Id = (ushort)1; 
		public const ushort Schema_Version = (ushort)1;
		public const string Semantic_Type = ""; 
		
        private readonly RuFutTradeMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        /// <summary>
        /// Each NullValue is the type's extreme value, reserved to mean absent, so the valid range
        /// stops one step inside it. For example, Id runs from long.MinValue + 1 upward, and Price
        /// tops out at uint.MaxValue - 1.
        /// </summary>
        public const long IdNullValue = -9223372036854775808L;
        public const long IdMinValue  = -9223372036854775807L;
        public const long IdMaxValue  = 9223372036854775807L;
        
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue  = -9223372036854775807L;
        public const long TimeMaxValue  = 9223372036854775807L;
        
        public const uint PriceNullValue = 4294967295U;
        public const uint PriceMinValue  = 0U;
        public const uint PriceMaxValue  = 4294967294U;
        
        public const uint VolumeNullValue = 4294967295U;
        public const uint VolumeMinValue  = 0U;
        public const uint VolumeMaxValue  = 4294967294U;
        
        public const int OINullValue = -2147483648;
        public const int OIMinValue  = -2147483647;
        public const int OIMaxValue  = 2147483647;

        public RuFutTradeMessage()
        {
            _parentMessage = this;
        }
        
        public RuFutTradeMessage(int headerSize) : this()
        {
            // With headerSize 8 the buffer is 37 bytes, the block starts at offset 8, Limit
            // becomes 37 and Size is 29; the leading 8 bytes are left for the caller.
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
        /// The block length comes from the caller, not from Block_Length. When actingBlockLength
        /// differs from 29, Limit ends at offset + actingBlockLength, while every field is still
        /// read at the same fixed offset.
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
            // The buffer's CheckLimit runs before the field is assigned, so _limit only changes
            // once that call has returned.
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
        /// Any stored byte is cast to TradeTypes without checking, so an unknown code comes back as
        /// an unnamed enum value rather than an error.
        /// </summary>
        public TradeTypes Type
        {
            get => (TradeTypes)_buffer.Uint8Get(_offset + 16);
            set => _buffer.Uint8Put(_offset + 16, (byte)value);
        }


        /// <summary>
        /// Price starts at offset 17, right after the one-byte Type, so it and the fields after it
        /// are not aligned to their own width.
        /// </summary>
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


        public int OI
        {
            get => _buffer.Int32GetLittleEndian(_offset + 25);
            set => _buffer.Int32PutLittleEndian(_offset + 25, value);
        }

    }
}
#pragma warning restore 1591
