/* Generated SBE (Simple Binary Encoding) message codec */
using BRARIVIA.Sbe.Base;

namespace BRARIVIA.Sbe.Messages
{
    /// <summary>
    /// Flyweight codec over a DirectBuffer: it holds no field values itself and reads or writes
    /// each value in place. Wrap it with WrapForEncode or WrapForDecode before touching any field.
    /// The root block starts at Offset, and Limit tracks where the next variable part of the
    /// message begins.
    /// </summary>
    public sealed class SecurityList2
    {
        /// <summary>
        /// The root block holds only RequestId, which is 8 bytes at offset 0, so repeating-group
        /// data starts 8 bytes after Offset when encoding.
        /// </summary>
        public const ushort BlockLength = (ushort)8;
        public const ushort TemplateId = (ushort)21;
        public const ushort BLOCK_LENGTH = BlockLength, TEMPLATE_ID = TemplateId; // the names the connector reads them by
        public const ushort SchemaId = (ushort)1;
        public const ushort Schema_Version = (ushort)6;
        public const string SemanticType = "";

        /// <summary>
        /// Points at this instance. It is handed to the nested group so the group can read and move
        /// this message's Limit as it walks through its entries.
        /// </summary>
        private readonly SecurityList2 _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public SecurityList2()
        {
            _parentMessage = this;
        }

        public int Offset => _offset;

        /// <summary>
        /// Sets up writing at offset. The block length and version come from this codec's
        /// constants, so the group header is placed right after the 8-byte root block.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = Schema_Version;
            // Goes through the Limit setter rather than the field, so the buffer checks the end of
            // the root block before any group is written.
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Sets up reading with the block length and version taken from the incoming message
        /// header. A sender using a longer root block still has its groups found at offset plus
        /// that longer length.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Bytes used so far from Offset to Limit. It grows as group entries are added or read, so
        /// it is the full message size only after the last entry.
        /// </summary>
        public int Size => _limit - _offset;

        public int Limit
        {
            get
            {
                return _limit;
            }

            set
            {
                // Every change of Limit, including those made by the group, is first passed to the
                // buffer's CheckLimit with the new value.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public const int RequestIdId = 1;
        /// <summary>
        /// The all-ones value is reserved as null, so the largest usable RequestId is one below it.
        /// </summary>
        public const ulong RequestIdNullValue = 18446744073709551615UL;
        public const ulong RequestIdMinValue = 0UL;
        public const ulong RequestIdMaxValue = 18446744073709551614UL;

        /// <summary>
        /// Returns an empty string for any attribute other than the three handled cases. The
        /// sibling MetaAttribute methods below follow the same pattern.
        /// </summary>
        public static string RequestIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410173348);
            }

            return "";
        }

        public ulong RequestId
        {
            get
            {
                // Fixed little-endian read at the start of the root block; it does not depend on
                // Limit.
                return _buffer.Uint64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 0, value);
            }
        }

        /// <summary>
        /// A single group instance is reused for every wrap, so references returned by NoRelatedSym
        /// or NoRelatedSymCount all share its cursor state.
        /// </summary>
        private readonly NoRelatedSymGroup _noRelatedSym = new NoRelatedSymGroup();

        public const long NoRelatedSymId = 2;

        /// <summary>
        /// Read this once per decode, after WrapForDecode and before anything else moves Limit.
        /// Each access reads a new header at the current Limit and advances Limit by 3, so a second
        /// access reads from the wrong place.
        /// </summary>
        public NoRelatedSymGroup NoRelatedSym
        {
            get
            {
                _noRelatedSym.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _noRelatedSym;
            }
        }

        /// <summary>
        /// Call once after WrapForEncode and before setting any entry. Then call Next on the result
        /// exactly count times, filling each entry after its Next call.
        /// </summary>
        public NoRelatedSymGroup NoRelatedSymCount(int count)
        {
            _noRelatedSym.WrapForEncode(_parentMessage, _buffer, count);
            return _noRelatedSym;
        }

        /// <summary>
        /// Cursor over the repeating entries that follow the root block. Next moves a single window
        /// of SbeBlockLength bytes, or the decoded block length, along the buffer, and every field
        /// accessor reads or writes relative to that window's _offset.
        /// </summary>
        public sealed class NoRelatedSymGroup
        {
            private SecurityList2 _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;

            /// <summary>
            /// Reads and writes the 3-byte group header that gives the entry block length and the
            /// entry count.
            /// </summary>
            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();

            /// <summary>
            /// Sum of the entry fields: 8 SecurityId + 16 Code + 16 Exchange + 64 Name + 1 Type + 8
            /// Expiration + 8 each for TickSize, TickCost and LotSize = 137.
            /// </summary>
            public const int SbeBlockLength = 137;
            public const int SbeHeaderSize = 3;

            public NoRelatedSymGroup()
            {
            }

            public void WrapForDecode(SecurityList2 parentMessage, DirectBuffer buffer, int actingVersion)
            {
                this._parentMessage = parentMessage;
                this._buffer = buffer;
                // The header is read at the parent's current Limit, which is right after the root
                // block when this is called in the expected order.
                this._dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                // Entries are stepped by the encoded block length, not by SbeBlockLength, so
                // entries written with a different length are still found at the right positions.
                this._blockLength = this._dimensions.BlockLength;
                this._count = this._dimensions.NumInGroup;
                this._actingVersion = actingVersion;
                // Starts before the first entry, so the first Next lands on index 0.
                this._index = -1;
                // Steps the parent's Limit past the 3-byte header so the first Next starts at the
                // first entry.
                this._parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(SecurityList2 parentMessage, DirectBuffer buffer, int count)
            {
                this._parentMessage = parentMessage;
                this._buffer = buffer;
                this._dimensions.Wrap(buffer, parentMessage.Limit, this._actingVersion);
                // Encoding always writes the full 137-byte entry layout into the header.
                this._dimensions.BlockLength = SbeBlockLength;
                this._dimensions.NumInGroup = (byte)count;
                this._index = -1;
                this._count = count;
                this._blockLength = SbeBlockLength;
                // Worked example: with the message at offset 0, Limit starts at 8, the header
                // fills bytes 8 to 10, and Limit becomes 11. The first Next then uses 11 to 147,
                // and the second uses 148 to 284.
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public int ActingBlockLength => this._blockLength;

            public int Count => this._count;

            /// <summary>
            /// False from the start when the count is zero, so a loop on HasNext runs no entries.
            /// </summary>
            public bool HasNext => this._index + 1 < this._count;

            /// <summary>
            /// Advances to the next entry and returns this same instance. It throws
            /// InvalidOperationException once Count entries have been visited.
            /// </summary>
            public NoRelatedSymGroup Next()
            {
                if (this._index + 1 >= this._count)
                {
                    throw new System.InvalidOperationException();
                }
                // The entry begins wherever the parent's Limit currently is. Entries are therefore
                // laid out back to back, and nothing else may move Limit between Next calls.
                int num = this._parentMessage.Limit;
                this._offset = num;
                // Reserves this entry's bytes in the parent before any field is touched, so Size
                // and later groups account for it.
                this._parentMessage.Limit = this._offset + this._blockLength;
                this._index++;

                return this;
            }

            public const int SecurityIdId = 1;
            /// <summary>
            /// long.MinValue is reserved as null, so the smallest usable SecurityId is one above
            /// it.
            /// </summary>
            public const long SecurityIdNullValue = -9223372036854775808L;
            public const long SecurityIdMinValue = -9223372036854775807L;
            public const long SecurityIdMaxValue = 9223372036854775807L;

            public static string SecurityIdMetaAttribute(MetaAttribute metaAttribute)
            {
                switch (metaAttribute)
                {
                    case MetaAttribute.Epoch: return z.eb(410171554);
                    case MetaAttribute.TimeUnit: return z.eb(410171605);
                    case MetaAttribute.SemanticType: return z.eb(410173326);
                }

                return "";
            }

            /// <summary>
            /// Eight-byte little-endian value at the start of the current entry, valid only after
            /// Next has positioned _offset.
            /// </summary>
            public long SecurityId
            {
                get
                {
                    return this._buffer.Int64GetLittleEndian(this._offset + 0);
                }
                set
                {
                    this._buffer.Int64PutLittleEndian(this._offset + 0, value);
                }
            }

            public const int CodeId = 2;
            /// <summary>
            /// Fixed 16-byte character field at entry bytes 8 to 23. Shorter text has no length
            /// stored with it, and the byte accessors do not pad it.
            /// </summary>
            public const int CodeLength = 16;
            public const byte CodeNullValue = (byte)0;
            public const byte CodeMinValue = (byte)32;
            public const byte CodeMaxValue = (byte)126;

            public const string CodeCharacterEncoding = "UTF-8";

            public static string CodeMetaAttribute(MetaAttribute metaAttribute)
            {
                switch (metaAttribute)
                {
                    case MetaAttribute.Epoch: return z.eb(410171554);
                    case MetaAttribute.TimeUnit: return z.eb(410171605);
                    case MetaAttribute.SemanticType: return z.eb(410173348);
                }

                return "";
            }

            /// <summary>
            /// Reads one byte of Code. Any index outside 0 to 15 throws IndexOutOfRangeException
            /// before the buffer is read.
            /// </summary>
            public byte GetCode(int index)
            {
                if (index < 0 || index >= 16)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173353) + index);
                }
                byte result = this._buffer.CharGet(this._offset + 8 + index);

                return result;
            }

            public void SetCode(int index, byte value)
            {
                if (index < 0 || index >= 16)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173353) + index);
                }

                this._buffer.CharPut(this._offset + 8 + index, value);
            }

            /// <summary>
            /// Copies all 16 bytes of Code into dst at dstOffset and returns 16. Example: for a
            /// 20-byte dst, only dstOffset 0 to 4 is accepted.
            /// </summary>
            public int GetCode(byte[] dst, int dstOffset)
            {
                // Rejects a start that would leave fewer than 16 bytes in dst. A null dst fails on
                // dst.Length with a NullReferenceException.
                if (dstOffset < 0 || dstOffset > dst.Length - 16)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173386) + dstOffset);
                }

                this._buffer.GetBytes(this._offset + 8, dst, dstOffset, 16);

                return 16;
            }

            /// <summary>
            /// Writes exactly 16 bytes from src starting at srcOffset into Code. The whole slice
            /// must fit in src, and partial writes are not supported.
            /// </summary>
            public void SetCode(byte[] src, int srcOffset)
            {
                if (srcOffset < 0 || srcOffset > src.Length - 16)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173209) + srcOffset);
                }

                this._buffer.SetBytes(this._offset + 8, src, srcOffset, 16);
            }

            public const int ExchangeId = 3;
            public const int ExchangeLength = 16;
            public const byte ExchangeNullValue = (byte)0;
            public const byte ExchangeMinValue = (byte)32;
            public const byte ExchangeMaxValue = (byte)126;

            public const string ExchangeCharacterEncoding = "UTF-8";

            public static string ExchangeMetaAttribute(MetaAttribute metaAttribute)
            {
                switch (metaAttribute)
                {
                    case MetaAttribute.Epoch: return z.eb(410171554);
                    case MetaAttribute.TimeUnit: return z.eb(410171605);
                    case MetaAttribute.SemanticType: return z.eb(410173348);
                }

                return "";
            }

            /// <summary>
            /// Same contract as GetCode, for the 16-byte Exchange field at entry bytes 24 to 39.
            /// </summary>
            public byte GetExchange(int index)
            {
                if (index < 0 || index >= 16)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173353) + index);
                }
                byte result = this._buffer.CharGet(this._offset + 24 + index);

                return result;
            }

            public void SetExchange(int index, byte value)
            {
                if (index < 0 || index >= 16)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173353) + index);
                }

                this._buffer.CharPut(this._offset + 24 + index, value);
            }

            /// <summary>
            /// Bulk copy of all 16 Exchange bytes. dstOffset must leave at least 16 bytes in dst.
            /// </summary>
            public int GetExchange(byte[] dst, int dstOffset)
            {
                if (dstOffset < 0 || dstOffset > dst.Length - 16)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173386) + dstOffset);
                }

                this._buffer.GetBytes(this._offset + 24, dst, dstOffset, 16);

                return 16;
            }

            public void SetExchange(byte[] src, int srcOffset)
            {
                if (srcOffset < 0 || srcOffset > src.Length - 16)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173209) + srcOffset);
                }

                this._buffer.SetBytes(this._offset + 24, src, srcOffset, 16);
            }

            public const int NameId = 4;
            public const int NameLength = 64;
            public const byte NameNullValue = (byte)0;
            public const byte NameMinValue = (byte)32;
            public const byte NameMaxValue = (byte)126;

            public const string NameCharacterEncoding = "UTF-8";

            public static string NameMetaAttribute(MetaAttribute metaAttribute)
            {
                switch (metaAttribute)
                {
                    case MetaAttribute.Epoch: return z.eb(410171554);
                    case MetaAttribute.TimeUnit: return z.eb(410171605);
                    case MetaAttribute.SemanticType: return z.eb(410173348);
                }

                return "";
            }

            /// <summary>
            /// Name is 64 bytes at entry bytes 40 to 103, so the accepted index range is 0 to 63.
            /// </summary>
            public byte GetName(int index)
            {
                if (index < 0 || index >= 64)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173353) + index);
                }
                byte result = this._buffer.CharGet(this._offset + 40 + index);

                return result;
            }

            public void SetName(int index, byte value)
            {
                if (index < 0 || index >= 64)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173353) + index);
                }

                this._buffer.CharPut(this._offset + 40 + index, value);
            }

            /// <summary>
            /// Copies the full 64-byte Name into dst and returns 64. For example, a 100-byte dst
            /// accepts dstOffset 0 to 36.
            /// </summary>
            public int GetName(byte[] dst, int dstOffset)
            {
                if (dstOffset < 0 || dstOffset > dst.Length - 64)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173386) + dstOffset);
                }

                this._buffer.GetBytes(this._offset + 40, dst, dstOffset, 64);

                return 64;
            }

            /// <summary>
            /// Writes all 64 bytes from src into Name. srcOffset must leave at least 64 bytes in
            /// src.
            /// </summary>
            public void SetName(byte[] src, int srcOffset)
            {
                if (srcOffset < 0 || srcOffset > src.Length - 64)
                {
                    throw new System.IndexOutOfRangeException(z.eb(410173209) + srcOffset);
                }

                this._buffer.SetBytes(this._offset + 40, src, srcOffset, 64);
            }

            public const int TypeId = 5;

            public static string TypeMetaAttribute(MetaAttribute metaAttribute)
            {
                switch (metaAttribute)
                {
                    case MetaAttribute.Epoch: return z.eb(410171554);
                    case MetaAttribute.TimeUnit: return z.eb(410171605);
                    case MetaAttribute.SemanticType: return z.eb(410172414);
                }

                return "";
            }

            /// <summary>
            /// Single byte at entry byte 104. The raw byte is cast, so a value with no matching
            /// SecType member still comes back as that number.
            /// </summary>
            public SecType Type
            {
                get
                {
                    return (SecType)this._buffer.CharGet(this._offset + 104);
                }
                set
                {
                    this._buffer.CharPut(this._offset + 104, (byte)value);
                }
            }

            public const int ExpirationId = 6;
            /// <summary>
            /// The all-ones value is reserved as null, so the largest usable Expiration is one
            /// below it.
            /// </summary>
            public const ulong ExpirationNullValue = 18446744073709551615UL;
            public const ulong ExpirationMinValue = 0UL;
            public const ulong ExpirationMaxValue = 18446744073709551614UL;

            public static string ExpirationMetaAttribute(MetaAttribute metaAttribute)
            {
                switch (metaAttribute)
                {
                    case MetaAttribute.Epoch: return z.eb(410171554);
                    case MetaAttribute.TimeUnit: return z.eb(410171605);
                    case MetaAttribute.SemanticType: return z.eb(410173278);
                }

                return "";
            }

            public ulong Expiration
            {
                get
                {
                    // Starts at byte 105, right after the one-byte Type, so this 8-byte value is
                    // not aligned to an 8-byte boundary within the entry.
                    return this._buffer.Uint64GetLittleEndian(this._offset + 105);
                }
                set
                {
                    this._buffer.Uint64PutLittleEndian(this._offset + 105, value);
                }
            }

            public const int TickSizeId = 7;
            /// <summary>
            /// NaN marks a null TickSize. Because NaN never equals itself, test it with
            /// double.IsNaN rather than comparing against this constant.
            /// </summary>
            public const double TickSizeNullValue = double.NaN;
            public const double TickSizeMinValue = 4.9E-324;
            public const double TickSizeMaxValue = 1.7976931348623157E+308;

            public static string TickSizeMetaAttribute(MetaAttribute metaAttribute)
            {
                switch (metaAttribute)
                {
                    case MetaAttribute.Epoch: return z.eb(410171554);
                    case MetaAttribute.TimeUnit: return z.eb(410171605);
                    case MetaAttribute.SemanticType: return z.eb(410173360);
                }

                return "";
            }

            public double TickSize
            {
                get
                {
                    // Little-endian double at entry bytes 113 to 120.
                    return this._buffer.DoubleGetLittleEndian(this._offset + 113);
                }
                set
                {
                    this._buffer.DoublePutLittleEndian(this._offset + 113, value);
                }
            }

            public const int TickCostId = 8;
            public const double TickCostNullValue = double.NaN;
            public const double TickCostMinValue = 4.9E-324;
            public const double TickCostMaxValue = 1.7976931348623157E+308;

            public static string TickCostMetaAttribute(MetaAttribute metaAttribute)
            {
                switch (metaAttribute)
                {
                    case MetaAttribute.Epoch: return z.eb(410171554);
                    case MetaAttribute.TimeUnit: return z.eb(410171605);
                    case MetaAttribute.SemanticType: return z.eb(410173360);
                }

                return "";
            }

            public double TickCost
            {
                get
                {
                    // Little-endian double at entry bytes 121 to 128.
                    return this._buffer.DoubleGetLittleEndian(this._offset + 121);
                }
                set
                {
                    this._buffer.DoublePutLittleEndian(this._offset + 121, value);
                }
            }

            public const int LotSizeId = 9;
            public const double LotSizeNullValue = double.NaN;
            public const double LotSizeMinValue = 4.9E-324;
            public const double LotSizeMaxValue = 1.7976931348623157E+308;

            public static string LotSizeMetaAttribute(MetaAttribute metaAttribute)
            {
                switch (metaAttribute)
                {
                    case MetaAttribute.Epoch: return z.eb(410171554);
                    case MetaAttribute.TimeUnit: return z.eb(410171605);
                    case MetaAttribute.SemanticType: return z.eb(410173360);
                }

                return "";
            }

            public double LotSize
            {
                get
                {
                    // Little-endian double at entry bytes 129 to 136. It is the last field and
                    // ends exactly at SbeBlockLength.
                    return this._buffer.DoubleGetLittleEndian(this._offset + 129);
                }
                set
                {
                    this._buffer.DoublePutLittleEndian(this._offset + 129, value);
                }
            }

        }
    }
}
