/*
 * Reads and writes the 6-byte header of a repeating group: a 2-byte little-endian BlockLength at
 * the wrapped offset, followed directly by a 4-byte NumInGroup.
 */
using BRARIVIA.Core.Sbe;
namespace BRARIVIA.Core.Storage.Messages
{
        public sealed class PriceInfoGroupSizeEncoding
    {
        /// <summary>
        /// The header is 2 bytes of BlockLength + 4 bytes of NumInGroup = 6.
        /// </summary>
        public const int Message_Size = 6;
        private DirectBuffer _buffer;
        private int _offset;
        private int _actingVersion;

        public const ushort BlockLengthNullValue = ushort.MaxValue;
        public const ushort BlockLengthMinValue = (ushort)0;
        public const ushort BlockLengthMaxValue = (ushort)65534;

        public void Wrap(DirectBuffer buffer, int offset, int actingVersion)
        {
            // Only records where the header sits; unlike the message wrap methods, no Limit is set
            // here.
            this._offset = offset;
            this._actingVersion = actingVersion;
            this._buffer = buffer;
        }

        public int Size  => 6;

        public ushort BlockLength  
        {
            get => this._buffer.Uint16GetLittleEndian(this._offset);
            set => this._buffer.Uint16PutLittleEndian(this._offset, value);
        }

        public const uint NumInGroupNullValue = 4294967295U;
        public const uint NumInGroupMinValue = 0U;
        public const uint NumInGroupMaxValue = 4294967294U;

        public uint NumInGroup  
        {
            // Offset + 2 places NumInGroup directly after the 2-byte BlockLength.
            get => this._buffer.Uint32GetLittleEndian(this._offset + 2);
            set => this._buffer.Uint32PutLittleEndian(this._offset + 2, value);
        }
    }
}
