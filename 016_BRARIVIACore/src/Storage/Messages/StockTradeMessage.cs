/*
 * Reads and writes an 18-byte trade record in place inside a DirectBuffer, without copying it into
 * fields. A wrap method points the instance at a buffer and an offset. After that, each property
 * reads or writes little-endian bytes at a fixed position from that offset. Encoding uses
 * WrapForEncode; decoding uses WrapForDecode with the sender's block length and version. A wrap
 * must come before any field access, because every property goes through _buffer and _offset. The
 * layout is Time at 0, Type at 8, Price at 9, Volume at 13 and Ecn at 17.
 */
namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class StockTradeMessage : BRARIVIA.Core.Sbe.ISbeMessage
    {
        /// <summary>
        /// The value is the sum of the field widths: 8 (Time) + 1 (Type) + 4 (Price) + 4 (Volume) +
        /// 1 (Ecn) = 18 bytes.
        /// </summary>
        public const ushort Block_Length = (ushort)18;
        public const ushort Template_Id = (ushort)102;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";
        private readonly BRARIVIA.Core.Storage.Messages.StockTradeMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public StockTradeMessage()
        {
            this._parentMessage = this;
        }

        /// <summary>
        /// Allocates a buffer with headerSize free bytes in front of the body: headerSize 8 gives a
        /// 26-byte buffer, with the body at bytes 8 to 25 and Limit at 26.
        /// </summary>
        public StockTradeMessage(int headerSize) : this()
        {
            WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + Block_Length), headerSize);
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
                return (ushort)102;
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

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer
        {
            get
            {
                return this._buffer;
            }
        }

        public int Offset
        {
            get
            {
                return this._offset;
            }
        }

        /// <summary>
        /// Uses this class's own block length and version, so Limit ends exactly after the 18 body
        /// bytes.
        /// </summary>
        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = BlockLength;
            this._actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Limit follows the caller's block length, not Block_Length, so a longer block is stepped
        /// over as a whole. For example, offset 8 with actingBlockLength 24 gives Limit 32 and Size
        /// 24, while the fields are still read from their fixed offsets.
        /// </summary>
        public void WrapForDecode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            get
            {
                return this._limit - this._offset;
            }
        }

        public int Limit
        {
            get
            {
                return this._limit;
            }

            // Each new limit goes through the buffer's CheckLimit before it is stored, so both
            // wrap methods run that check as well.
            set
            {
                _buffer.CheckLimit(value);
                this._limit = value;
            }
        }

        /// <summary>
        /// The null sentinel is long.MinValue, which is why the minimum is one above it. The getter
        /// does not test for the sentinel and returns the raw value.
        /// </summary>
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue = -9223372036854775807L;
        public const long TimeMaxValue = 9223372036854775807L;
        public long Time
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + (0));
            }

            set
            {
                _buffer.Int64PutLittleEndian(_offset + (0), value);
            }
        }

        public TradeTypes Type
        {
            get
            {
                // The stored byte is cast straight to TradeTypes, without checking that it is a
                // defined member of the enum.
                byte result = default;
                result = _buffer.Uint8Get(_offset + (8));
                return (TradeTypes)result;
            }

            set
            {
                _buffer.Uint8Put(_offset + (8), (byte)value);
            }
        }

        /// <summary>
        /// All bits set marks a missing price, so the largest real price is one below
        /// uint.MaxValue. Volume and Ecn follow the same rule at their own widths.
        /// </summary>
        public const uint PriceNullValue = 4294967295u;
        public const uint PriceMinValue = 0u;
        public const uint PriceMaxValue = 4294967294u;
        public uint Price
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + (9));
            }

            set
            {
                _buffer.Uint32PutLittleEndian(_offset + (9), value);
            }
        }

        public const uint VolumeNullValue = 4294967295u;
        public const uint VolumeMinValue = 0u;
        public const uint VolumeMaxValue = 4294967294u;
        public uint Volume
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + (13));
            }

            set
            {
                _buffer.Uint32PutLittleEndian(_offset + (13), value);
            }
        }

        public const byte EcnNullValue = (byte)255;
        public const byte EcnMinValue = (byte)0;
        public const byte EcnMaxValue = (byte)254;
        public byte Ecn
        {
            get
            {
                return _buffer.Uint8Get(_offset + (17));
            }

            set
            {
                _buffer.Uint8Put(_offset + (17), value);
            }
        }
    }
}
