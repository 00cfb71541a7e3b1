/*
 * Reads and writes the fixed 32-byte body of a trades request message in the Simple Binary
 * Encoding layout, holding four little-endian 64-bit integers at byte offsets 0, 8, 16 and 24 of a
 * wrapped DirectBuffer. A caller first wraps a buffer with WrapForEncode or WrapForDecode, which
 * set the buffer, the body offset and Limit. After that the four properties read or write straight
 * into the buffer at offset plus their fixed position. Until one of the wrap methods has run, the
 * field properties have no buffer to use.
 */
#pragma warning disable 1591

namespace BRARIVIA.Core.Server.MarketData
{
    using BRARIVIA.Core.Sbe;

    /// <summary>
    /// Trades request
    /// </summary>
    public sealed class TradesRequestMessage : ISbeMessage
    {
        /// <summary>
        /// Four 8-byte fields make 4 × 8 = 32 bytes, so the field offsets 0, 8, 16 and 24 fill the
        /// whole block.
        /// </summary>
        public const ushort Block_Length = 32;
        public const ushort Template_Id = 20;
        public const ushort Schema_Id = 1;
        public const ushort Schema_Version = 1;
        public const string Semantic_Type = "";

        private readonly TradesRequestMessage parentMessage;
        private DirectBuffer buffer;
        private int offset;
        private int limit;
        private int actingBlockLength;
        /// <summary>
        /// Each NullValue is long.MinValue, which marks a field as absent, so the smallest real
        /// value allowed is one above it.
        /// </summary>
        private int actingVersion;public const long RequestIdNullValue = -9223372036854775808L;
        public const long RequestIdMinValue = -9223372036854775807L;
        public const long RequestIdMaxValue = 9223372036854775807L;
        public const long ContractIdNullValue = -9223372036854775808L;
        public const long ContractIdMinValue = -9223372036854775807L;
        public const long ContractIdMaxValue = 9223372036854775807L;
        public const long FromNullValue = -9223372036854775808L;
        public const long FromMinValue = -9223372036854775807L;
        public const long FromMaxValue = 9223372036854775807L;
        public const long ToNullValue = -9223372036854775808L;
        public const long ToMinValue = -9223372036854775807L;
        public const long ToMaxValue = 9223372036854775807L;
 
        public TradesRequestMessage()
        {
            this.parentMessage = this;
        }

        /// <summary>
        /// Allocates room for a header in front of the body and wraps for encoding just after it;
        /// for example, headerSize 8 gives a 40-byte buffer with the body at bytes 8 to 39 and
        /// Limit 40.
        /// </summary>
        public TradesRequestMessage(int headerSize) : this()
        {
            this.WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get { return (ushort)32; }
        }

        public ushort TemplateId
        {
            get { return (ushort)20; }
        }

        public ushort SchemaId
        {
            get { return (ushort)1; }
        }

        public ushort SchemaVersion
        {
            get { return (ushort)1; }
        }

        public string SemanticType
        {
            get { return @""; }
        }

        public DirectBuffer DirectBuffer
        {
            get { return this.buffer; }
        }

        public int Offset
        {
            get { return this.offset; }
        }

        /// <summary>
        /// Uses this schema's own block length and version, so Limit always ends up at offset + 32.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            this.buffer = buffer;
            this.offset = offset;
            this.actingBlockLength = Block_Length;
            this.actingVersion = SchemaVersion;
            this.Limit = offset + this.actingBlockLength;
        }



        /// <summary>
        /// Takes the block length and version from the received header instead of the constants, so
        /// Limit lands after the block the sender actually wrote, even if that block is longer than
        /// 32 bytes.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this.buffer = buffer;
            this.offset = offset;
            this.actingBlockLength = actingBlockLength;
            this.actingVersion = actingVersion;
            this.Limit = offset + this.actingBlockLength;
        }

        /// <summary>
        /// After WrapForEncode this is 32; after WrapForDecode it equals the acting block length.
        /// </summary>
        public int Size
        {
            get
            {
                return this.limit - this.offset;
            }
        }

        public int Limit
        {
            get
            {
                return this.limit;
            }

            // CheckLimit on the buffer validates the new position before it is stored, so an
            // out-of-range limit never reaches the field.
            set
            {
                this.buffer.CheckLimit(value);
                this.limit = value;
            }
        }










        public long RequestId
        {
            get
            {
                // The raw value is returned as is; compare it with RequestIdNullValue to tell
                // whether the field was left empty.
                return this.buffer.Int64GetLittleEndian(this.offset + 0);
            }
            set
            {
                this.buffer.Int64PutLittleEndian(this.offset + 0, value);
            }
        }



        public long ContractId
        {
            get
            {
                // Occupies bytes 8 to 15 of the body.
                return this.buffer.Int64GetLittleEndian(this.offset + 8);
            }
            set
            {
                this.buffer.Int64PutLittleEndian(this.offset + 8, value);
            }
        }



        public long From
        {
            get
            {
                // Occupies bytes 16 to 23 of the body.
                return this.buffer.Int64GetLittleEndian(this.offset + 16);
            }
            set
            {
                this.buffer.Int64PutLittleEndian(this.offset + 16, value);
            }
        }



        public long To
        {
            get
            {
                // Occupies bytes 24 to 31, the last bytes of the 32-byte block.
                return this.buffer.Int64GetLittleEndian(this.offset + 24);
            }
            set
            {
                this.buffer.Int64PutLittleEndian(this.offset + 24, value);
            }
        }



    }
} 
#pragma warning restore 1591
