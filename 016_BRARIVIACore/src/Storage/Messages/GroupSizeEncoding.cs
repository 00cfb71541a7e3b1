/*
 * Reads and writes a two-byte group header inside a DirectBuffer, with the per-entry block length
 * at byte 0 and the entry count at byte 1, each one unsigned byte. Wrap only records the buffer,
 * offset and version and does no bounds check, so wrapping at offset 30 means later reads and
 * writes touch bytes 30 and 31.
 */
#pragma warning disable 1591

namespace BRARIVIA.Core.Storage.Messages
{
    using BRARIVIA.Core.Sbe;
    
    public sealed class GroupSizeEncoding
    {
        public const int Message_Size = (int)2;
        
        private DirectBuffer _buffer;
        private int _offset;
        private int _actingVersion;
        
        public void Wrap(DirectBuffer buffer, int offset, int actingVersion)
        {
            _offset = offset;
            _actingVersion = actingVersion;
            _buffer = buffer;
        }
                        
        public int Size => (int)2;
        
        /// <summary>
        /// 255 is reserved as null, so the usable range for both the block length and the entry
        /// count stops at 254; the setters do not enforce this.
        /// </summary>
        public const byte BlockLengthNullValue = (byte)255;
        public const byte BlockLengthMinValue = (byte)0;
        public const byte BlockLengthMaxValue = (byte)254;
        public byte BlockLength
        {
            get
            {
                return _buffer.Uint8Get(_offset + 0);
            }
            set
            {
                _buffer.Uint8Put(_offset + 0, value);
            }
        }
        
        
        public const byte NumInGroupNullValue = (byte)255;
        public const byte NumInGroupMinValue = (byte)0;
        public const byte NumInGroupMaxValue = (byte)254;
        public byte NumInGroup
        {
            get
            {
                return _buffer.Uint8Get(_offset + 1);
            }
            set
            {
                _buffer.Uint8Put(_offset + 1, value);
            }
        }
        
    }
}
#pragma warning restore 1591
