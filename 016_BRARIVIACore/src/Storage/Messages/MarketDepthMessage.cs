/*
 * Reads and writes one 17-byte block in a DirectBuffer as little-endian fields at fixed offsets:
 * Time at 0, Type at 8, Price at 9 and Volume at 13. A wrap method must run before any property is
 * used; the headerSize constructor calls WrapForEncode itself. After that, each accessor goes
 * straight to the buffer at _offset and keeps no copy of the value in the object.
 */
using System;
using BRARIVIA.Core.Sbe;
namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class MarketDepthMessage : ISbeMessage
    {
        /// <summary>
        /// The fields add up to 8 (Time) + 1 (Type) + 4 (Price) + 4 (Volume) = 17, which is the
        /// length WrapForEncode adds to the offset to set Limit.
        /// </summary>
        public const ushort Block_Length = (ushort)17;
        public const ushort Template_Id = (ushort)130;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly MarketDepthMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public MarketDepthMessage()
        {
            this._parentMessage = this;
        }

        public MarketDepthMessage(int headerSize) : this()
        {
            // With headerSize 8 the buffer holds 25 bytes, the block starts at byte 8 and Limit is
            // 25, which leaves the leading bytes free for a header.
            WrapForEncode(new DirectBuffer(headerSize + 17), headerSize);
        }

        public ushort BlockLength  => (ushort) 17;
        public ushort TemplateId  => (ushort) 130;
        public ushort SchemaId  => (ushort) 1;
        public ushort SchemaVersion  => (ushort) 1;
        public string SemanticType  => "";
        public DirectBuffer DirectBuffer  => this._buffer;
        public int Offset  => this._offset;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = BlockLength ;
            this._actingVersion = SchemaVersion ;
            this.Limit = offset + this._actingBlockLength;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            // The caller's block length sets Limit and Size even when it is not 17, but the fields
            // are still read at their fixed offsets.
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            this.Limit = offset + this._actingBlockLength;
        }

        public int Size  => this._limit - this._offset;

        public int Limit  
        { 
            get => this._limit;
            set
            {
                // The value is checked against the buffer before it is stored, so a check that
                // throws leaves the old limit in place.
                this._buffer.CheckLimit(value);
                this._limit = value;
            }
        }

        public const long TimeNullValue = long.MinValue;
        public const long TimeMinValue = long.MinValue + 1L;
        public const long TimeMaxValue = long.MaxValue;

        public long Time  
        {
            get => this._buffer.Int64GetLittleEndian(this._offset);
            set => this._buffer.Int64PutLittleEndian(this._offset, value);
        }

        public MarketDepthTypes Type  
        {
            // The byte is cast to MarketDepthTypes without any check that it names a defined
            // member.
            get => (MarketDepthTypes) this._buffer.Uint8Get(this._offset + 8);
            set => this._buffer.Uint8Put(this._offset + 8, (byte) value);
        }

        /// <summary>
        /// uint.MaxValue is reserved as the null marker, so valid prices end one below it; the
        /// getter returns the raw value without testing for it.
        /// </summary>
        public const uint PriceNullValue = 4294967295U;
        public const uint PriceMinValue = 0U;
        public const uint PriceMaxValue = 4294967294U;

        public uint Price  
        {
            get => this._buffer.Uint32GetLittleEndian(this._offset + 9);
            set => this._buffer.Uint32PutLittleEndian(this._offset + 9, value);
        }

        public const uint VolumeNullValue = 4294967295U;
        public const uint VolumeMinValue = 0U;
        public const uint VolumeMaxValue = 4294967294U;

        public uint Volume  
        {
            get => this._buffer.Uint32GetLittleEndian(this._offset + 13);
            set => this._buffer.Uint32PutLittleEndian(this._offset + 13, value);
        }
    }
}
