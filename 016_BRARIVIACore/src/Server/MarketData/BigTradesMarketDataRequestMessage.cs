/*
 * Reads and writes a fixed 48-byte request block in place over a shared DirectBuffer, without
 * copying its values into fields. A caller first wraps a buffer with WrapForEncode, which fixes
 * the block length at 48 and the version at 1, or with WrapForDecode, which takes both from the
 * caller. Each accessor then reads or writes eight little-endian bytes at a fixed distance from
 * the wrapped offset. The wrap position and Limit are the only state, so one instance can be
 * rewrapped over other buffers or offsets, and every accessor depends on a prior wrap.
 */
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Server.MarketData
{
    public sealed class BigTradesMarketDataRequestMessage : ISbeMessage
    {
        /// <summary>
        /// Sum of the six eight-byte fields laid out below, at offsets 0, 8, 16, 24, 32 and 40.
        /// </summary>
        public const ushort Block_Length   = (ushort)48;
        public const ushort Template_Id    = (ushort)10;
        public const ushort Schema_Id      = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type  = "";

        private readonly BigTradesMarketDataRequestMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public BigTradesMarketDataRequestMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Allocates room for a header of headerSize bytes followed by the block, and wraps the
        /// block just after the header so the header can sit at offset 0; with headerSize 8 the
        /// buffer is 56 bytes and Limit becomes 56.
        /// </summary>
        public BigTradesMarketDataRequestMessage(int headerSize) : this()
        {
            WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + 48), headerSize);
        }

        public ushort BlockLength
        {
            get
            {
                return (ushort)48;
            }
        }

        public ushort TemplateId
        {
            get
            {
                return (ushort)10;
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
                return Semantic_Type;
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
        /// Uses this type's own block length and version rather than caller values, so Limit ends
        /// exactly one block past offset.
        /// </summary>
        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = BlockLength;
            this._actingVersion = SchemaVersion;
            Limit = offset + this._actingBlockLength;
        }

        /// <summary>
        /// The acting block length may differ from 48; it only moves Limit, while field reads still
        /// use the fixed offsets below.
        /// </summary>
        public void WrapForDecode
        (
            BRARIVIA.Core.Sbe.DirectBuffer buffer,
            int offset,
            int actingBlockLength,
            int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            Limit = offset + this._actingBlockLength;
        }

        /// <summary>
        /// Bytes from the wrap offset up to Limit; right after either wrap this equals the acting
        /// block length, which is 48 when encoding.
        /// </summary>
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
            // Both wrap methods set Limit through this setter, so the buffer's CheckLimit sees
            // every block end position at wrap time, before any field is touched.
            set
            {
                this._buffer.CheckLimit(value);
                this._limit = value;
            }
        }

        /// <summary>
        /// long.MinValue is reserved as the null marker, which is why the valid minimum is one
        /// above it; the same holds for ContractId, From and To.
        /// </summary>
        public const long RequestIdNullValue = -9223372036854775808L;
        public const long RequestIdMinValue = -9223372036854775807L;
        public const long RequestIdMaxValue = 9223372036854775807L;

        public long RequestId
        {
            get
            {
                // Bytes 0 to 7 of the block, read little-endian whatever the host's byte order.
                return this._buffer.Int64GetLittleEndian(this._offset + 0);
            }
            set
            {
                this._buffer.Int64PutLittleEndian(this._offset + 0, value);
            }
        }

        public const long ContractIdNullValue = -9223372036854775808L;
        public const long ContractIdMinValue = -9223372036854775807L;
        public const long ContractIdMaxValue = 9223372036854775807L;

        public long ContractId
        {
            get
            {
                return this._buffer.Int64GetLittleEndian(this._offset + 8);
            }
            set
            {
                this._buffer.Int64PutLittleEndian(this._offset + 8, value);
            }
        }

        public const long FromNullValue = -9223372036854775808L;
        public const long FromMinValue = -9223372036854775807L;
        public const long FromMaxValue = 9223372036854775807L;

        public long From
        {
            get
            {
                return this._buffer.Int64GetLittleEndian(this._offset + 16);
            }
            set
            {
                this._buffer.Int64PutLittleEndian(this._offset + 16, value);
            }
        }

        public const long ToNullValue = -9223372036854775808L;
        public const long ToMinValue = -9223372036854775807L;
        public const long ToMaxValue = 9223372036854775807L;

        public long To
        {
            get
            {
                return this._buffer.Int64GetLittleEndian(this._offset + 24);
            }
            set
            {
                this._buffer.Int64PutLittleEndian(this._offset + 24, value);
            }
        }

        /// <summary>
        /// NaN marks an absent volume; because NaN never equals itself, test for it with
        /// double.IsNaN rather than ==. The minimum constant equals double.Epsilon, the smallest
        /// positive double.
        /// </summary>
        public const double MinVolumeNullValue = double.NaN;
        public const double MinVolumeMinValue = 4.9E-324d;
        public const double MinVolumeMaxValue = 1.7976931348623157E+308d;

        public double MinVolume
        {
            get
            {
                return this._buffer.DoubleGetLittleEndian(this._offset + 32);
            }
            set
            {
                this._buffer.DoublePutLittleEndian(this._offset + 32, value);
            }
        }

        public const double MaxVolumeNullValue = double.NaN;
        public const double MaxVolumeMinValue = 4.9E-324d;
        public const double MaxVolumeMaxValue = 1.7976931348623157E+308d;

        public double MaxVolume
        {
            get
            {
                // Last field, bytes 40 to 47, ending exactly at the 48-byte block length; with the
                // block wrapped at offset 8 it spans buffer bytes 48 to 55.
                return this._buffer.DoubleGetLittleEndian(this._offset + 40);
            }
            set
            {
                this._buffer.DoublePutLittleEndian(this._offset + 40, value);
            }
        }

    }
}
