/*
 * Encodes and decodes a market data snapshot directly in a DirectBuffer. The message is a 16-byte
 * root block (a 64-bit contract id at byte 0 and a 64-bit time at byte 8), followed by a repeating
 * group of 19-byte entries that each hold a price, a volume, a level, a type and an ecn value. The
 * group's position is not fixed. It is taken from the message's Limit, which the group advances
 * past its 4-byte header when wrapped and past one entry block on each Next(). Because of that,
 * work must run in order: wrap the message, handle the root fields, obtain the group through
 * Entries or EntriesCount, and then step through the entries with Next(). A single EntriesGroup
 * instance is reused for every access.
 */
using System;
using System.Collections;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Sbe.Messages
{
#pragma warning disable 1591 // suppress missing XML documentation warnings


    public sealed class MarketDataSnapshotMessage : ISbeMessage
    {
        /// <summary>
        /// 16 bytes hold the two 8-byte root fields; the entries group starts after them.
        /// </summary>
        public const System.UInt16 Block_Length = (System.UInt16)16;
        public const System.UInt16 Template_Id = (System.UInt16)30;
        public const System.UInt16 Schema_Id = (System.UInt16)1;
        public const System.UInt16 Schema_Version = (System.UInt16)5;
        public const string Semantic_Type = "";

        /// <summary>
        /// This always points at this instance, and the entries group moves Limit forward on it.
        /// </summary>
        private readonly MarketDataSnapshotMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private System.Int32 _offset;
        private System.Int32 _limit;
        private System.Int32 _actingBlockLength;
        private System.Int32 _actingVersion;

        public MarketDataSnapshotMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// For example, headerSize 8 allocates only 24 bytes, which covers just the header and the
        /// root block. The buffer must therefore have room for the group before entries can be
        /// written.
        /// </summary>
        public MarketDataSnapshotMessage(System.Int32 headerSize) : this()
        {
            WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize+Block_Length), headerSize);
        }

        public System.UInt16 BlockLength => Block_Length;

        public System.UInt16 TemplateId => Template_Id;

        public System.UInt16 SchemaId => Schema_Id;

        public System.UInt16 SchemaVersion => Schema_Version;

        public string SemanticType => Semantic_Type;

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer => _buffer;

        public System.Int32 Offset => _offset;

        /// <summary>
        /// This leaves Limit at the end of the root block, which is where the entries group header
        /// will be written.
        /// </summary>
        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, System.Int32 offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = Block_Length;
            _actingVersion = Schema_Version;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Using the sender's block length means any extra root bytes from a longer block are
        /// skipped, and the group is read from where the sender put it.
        /// </summary>
        public void WrapForDecode(BRARIVIA.Core.Sbe.DirectBuffer buffer, System.Int32 offset, System.Int32 actingBlockLength, System.Int32 actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public System.Int32 Size => _limit - _offset;

        public System.Int32 Limit
        {
            get
            {
                return _limit;
            }
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        
        public const System.Int64 ContractIdNullValue = -9223372036854775808L;
        public const System.Int64 ContractIdMinValue = -9223372036854775807L;
        public const System.Int64 ContractIdMaxValue = 9223372036854775807L;

        public System.Int64 ContractId
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 0, value);
            }
        }
        
        /// <summary>
        /// The largest ulong is the null marker, so valid times stop one below it.
        /// </summary>
        public const System.UInt64 TimeNullValue = 18446744073709551615UL;
        public const System.UInt64 TimeMinValue = 0x0UL;
        public const System.UInt64 TimeMaxValue = 18446744073709551614UL;

        public System.UInt64 Time
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 8);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 8, value);
            }
        }


        /// <summary>
        /// This is a cursor over the entries, not a collection. Its field accessors read whichever
        /// entry the last Next() moved to.
        /// </summary>
        public sealed class EntriesGroup
        {
            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();
            private MarketDataSnapshotMessage _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;
            
            /// <summary>
            /// 19 bytes per entry: 8 (price) + 8 (volume) + 1 (level) + 1 (type) + 1 (ecn).
            /// </summary>
            public const int SbeBlockLength = 19;
            /// <summary>
            /// The group header takes 4 bytes at the parent's Limit, before the first entry.
            /// </summary>
            public const int SbeHeaderSize = 4;
            
            /// <summary>
            /// Entries are stepped by the block length read from the header, not by 19, so entries
            /// with longer blocks are skipped correctly. Setting the index to -1 makes the first
            /// Next() land on entry 0.
            /// </summary>
            public void WrapForDecode(MarketDataSnapshotMessage parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
            
            /// <summary>
            /// The count must fit the header field and stay within 0 to 65534. The header records a
            /// block length of 19 and the count, and Limit then moves past the header to where
            /// entry 0 will go.
            /// </summary>
            public void WrapForEncode(MarketDataSnapshotMessage parentMessage, DirectBuffer buffer, int count)
            {
                if (count < 0 || count > 65534)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count outside allowed range [0,65534]");
                }
            
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = (ushort)19;
                _dimensions.NumInGroup = (ushort)count;
                _index = -1;
                _count = count;
                _blockLength = 19;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
            
            public int ActingBlockLength
            {
                get
                {
                    return _blockLength;
                }
            }

            public int Count
            {
                get
                {
                    return _count;
                }
            }
            
            /// <summary>
            /// HasNext is true while at least one more Next() call can succeed. With a count of 0
            /// it is false from the start.
            /// </summary>
            public bool HasNext
            {
                get
                {
                    return _index + 1 < _count;
                }
            }
            
            /// <summary>
            /// Each call claims the block at the parent's current Limit and moves Limit past it.
            /// For example, with the message at offset 8, the root ends at 24 and the header fills
            /// 24 to 27. The first Next() then uses offset 28 and leaves Limit at 47, and the
            /// second uses 47.
            /// </summary>
            public EntriesGroup Next()
            {
                if (_index + 1 >= _count)
                {
                    throw new InvalidOperationException();
                }
            
                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;
            
                return this;
            }
            
            /// <summary>
            /// Each yielded item is this same cursor after it has advanced, so values must be read
            /// before the loop moves on.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }

            /// <summary>
            /// NaN marks a missing price, which means a null check must use double.IsNaN rather
            /// than ==.
            /// </summary>
            public const double PriceNullValue = Double.NaN;
            public const double PriceMinValue = 4.9E-324d;
            public const double PriceMaxValue = 1.7976931348623157E308d;

            public double Price
            {
                get
                {
                    return _buffer.DoubleGetLittleEndian(_offset + 0);
                }
                set
                {
                    _buffer.DoublePutLittleEndian(_offset + 0, value);
                }
            }

            public const double VolumeNullValue = Double.NaN;
            public const double VolumeMinValue = 4.9E-324d;
            public const double VolumeMaxValue = 1.7976931348623157E308d;

            public double Volume
            {
                get
                {
                    return _buffer.DoubleGetLittleEndian(_offset + 8);
                }
                set
                {
                    _buffer.DoublePutLittleEndian(_offset + 8, value);
                }
            }

            /// <summary>
            /// 255 is reserved as the null level, which leaves 0 to 254 for real levels.
            /// </summary>
            public const byte PriceLevelNullValue = (byte)255;
            public const byte PriceLevelMinValue = (byte)0;
            public const byte PriceLevelMaxValue = (byte)254;

            public byte PriceLevel
            {
                get
                {
                    return _buffer.Uint8Get(_offset + 16);
                }
                set
                {
                    _buffer.Uint8Put(_offset + 16, value);
                }
            }

            /// <summary>
            /// The byte is cast straight to the enum without checking that it names a member.
            /// </summary>
            public SbeMarketDataTypes Type
            {
                get
                {
                    return (SbeMarketDataTypes)_buffer.Uint8Get(_offset + 17);
                }
                set
                {
                    _buffer.Uint8Put(_offset + 17, (byte)value);
                }
            }

            public const byte EcnNullValue = (byte)255;
            public const byte EcnMinValue = (byte)0;
            public const byte EcnMaxValue = (byte)254;

            public byte Ecn
            {
                get
                {
                    return _buffer.Uint8Get(_offset + 18);
                }
                set
                {
                    _buffer.Uint8Put(_offset + 18, value);
                }
            }

        }

        /// <summary>
        /// Only one group object exists per message, so each wrap resets the same cursor.
        /// </summary>
        private readonly EntriesGroup _entries = new EntriesGroup();
        
        public const long EntriesId = 3;

        /// <summary>
        /// Every read of this property wraps the group at whatever Limit currently holds. It should
        /// be fetched once, right after the root fields, because reading it again after iterating
        /// would wrap at the advanced Limit instead of at the group's start.
        /// </summary>
        public EntriesGroup Entries
        {
            get
            {
                _entries.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _entries;
            }
        }

        /// <summary>
        /// This writes the group header at the current Limit and returns the cursor. The caller
        /// then calls Next() count times and sets each entry's fields.
        /// </summary>
        public EntriesGroup EntriesCount(int count)
        {
            _entries.WrapForEncode(_parentMessage, _buffer, count);
            return _entries;
        }
    }
}
