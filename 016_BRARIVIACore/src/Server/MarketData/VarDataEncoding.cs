#pragma warning disable 1591

namespace BRARIVIA.Core.Server.MarketData
{
    using BRARIVIA.Core.Sbe;

    public sealed class VarDataEncoding
    {
        /// <summary>
        /// Size returns this -1 rather than a byte count, so it cannot be used to step past the
        /// length prefix and its data.
        /// </summary>
        public const int Message_Size = -1;
        private DirectBuffer buffer;
        private int offset;
        /// <summary>
        /// 65535 is reserved as the null length, so real lengths run from 0 to 65534. Likewise 255
        /// is the null value for a data byte.
        /// </summary>
        private int actingVersion;public const ushort LengthNullValue = (ushort)65535;
        public const ushort LengthMinValue = (ushort)0;
        public const ushort LengthMaxValue = (ushort)65534;
        public const byte VarDataNullValue = (byte)255;
        public const byte VarDataMinValue = (byte)0x0;
        public const byte VarDataMaxValue = (byte)254;
 
        /// <summary>
        /// Wrap a buffer at an offset for access to the encoded data.
        /// </summary>
        /// <param name="buffer">buffer to be wrapped</param>
        /// <param name="offset">offset in the buffer at which the encoded data begins</param>
        /// <param name="actingVersion">acting version of the template for codec selection</param>
        public void Wrap(DirectBuffer buffer, int offset, int actingVersion)
        {
            // Wrap only stores the references. Length later reads the 2-byte little-endian prefix
            // at this offset.
            this.offset = offset;
            this.actingVersion = actingVersion;
            this.buffer = buffer;
        }

        /// <summary>
        /// Encoded size of this composite in its simplest possible form (won't encode optimizations like constant values, bitsets with all false bits). It is the composite encoded length in the buffer.
        /// </summary>
        /// <returns>The encoded size.</returns>
        public int Size
        {
            get
            {
                return VarDataEncoding.Message_Size;
            }
        }

        /// <summary>
        /// Number of bytes of raw data following this data length field.
        ///  @return number of bytes of var data.
        /// </summary>
        public ushort Length
        {
            get
            {
                return this.buffer.Uint16GetLittleEndian(this.offset + 0);
            }
            set
            {
                this.buffer.Uint16PutLittleEndian(this.offset + 0, value);
            }
        }








    }
} 
#pragma warning restore 1591
