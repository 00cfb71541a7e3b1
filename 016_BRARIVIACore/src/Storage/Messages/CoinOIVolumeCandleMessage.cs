/*
 * Reads and writes one candle record in the SBE binary layout over a DirectBuffer, with no copy
 * into fields. The message is a 72-byte fixed block of nine 8-byte values at fixed little-endian
 * offsets, followed by one repeating group of 36-byte price entries. The message and the group
 * share a single cursor, the message's Limit: each wrap, group header and group entry advances it.
 * Because of that, the order of calls matters. First wrap the message, then set or read the fixed
 * fields, then call PriceInfosCount or PriceInfos once, then step through the entries with Next.
 */
using BRARIVIA.Core.Sbe;
using System;
using System.Collections;

namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class CoinOIVolumeCandleMessage : ISbeMessage
    {
        /// <summary>
        /// 72 bytes covers the nine fixed fields at 8 bytes each, at offsets 0 through 64.
        /// </summary>
        public const ushort Block_Length = (ushort)72;
        public const ushort Template_Id = (ushort)135;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        /// <summary>
        /// For each field, the NullValue constant is the value that marks it absent, and the Min
        /// and Max constants bound the values that can be present. Integer nulls take the extreme
        /// value, so the usable range is one short of the full type. Double nulls are NaN.
        /// </summary>
        public const long OpenTimeNullValue = -9223372036854775808L;
        public const long OpenTimeMinValue = -9223372036854775807L;
        public const long OpenTimeMaxValue = 9223372036854775807L;        
        public const long CloseTimeNullValue = -9223372036854775808L;
        public const long CloseTimeMinValue = -9223372036854775807L;
        public const long CloseTimeMaxValue = 9223372036854775807L;        
        public const ulong OpenPriceNullValue = 18446744073709551615UL;
        public const ulong OpenPriceMinValue = 0UL;
        public const ulong OpenPriceMaxValue = 18446744073709551614UL;        
        public const ulong ClosePriceNullValue = 18446744073709551615UL;
        public const ulong ClosePriceMinValue = 0UL;
        public const ulong ClosePriceMaxValue = 18446744073709551614UL;        
        public const long MinDeltaNullValue = -9223372036854775808L;
        public const long MinDeltaMinValue = -9223372036854775807L;
        public const long MinDeltaMaxValue = 9223372036854775807L;        
        public const long MaxDeltaNullValue = -9223372036854775808L;
        public const long MaxDeltaMinValue = -9223372036854775807L;
        public const long MaxDeltaMaxValue = 9223372036854775807L;        
        public const double OpenInterestNullValue = double.NaN;
        public const double OpenInterestMinValue = 4.9E-324d;
        public const double OpenInterestMaxValue = 1.7976931348623157E308d;        
        public const double MinOpenInterestNullValue = double.NaN;
        public const double MinOpenInterestMinValue = 4.9E-324d;
        public const double MinOpenInterestMaxValue = 1.7976931348623157E308d;        
        public const double MaxOpenInterestNullValue = double.NaN;
        public const double MaxOpenInterestMinValue = 4.9E-324d;
        public const double MaxOpenInterestMaxValue = 1.7976931348623157E308d;        
        public const long PriceInfosId = 10;
        /// <summary>
        /// A single group instance is reused for every encode and decode on this message, so only
        /// one view of the group exists at a time.
        /// </summary>
        private readonly PriceInfosGroup _priceInfos = new PriceInfosGroup();

        /// <summary>
        /// Always set to this by the constructor; it is passed to the group so the group can read
        /// and move the shared Limit.
        /// </summary>
        private readonly CoinOIVolumeCandleMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public ushort BlockLength
        {
            get { return Block_Length; }
        }

        public ushort TemplateId
        {
            get { return Template_Id; }
        }

        public ushort SchemaId
        {
            get { return Schema_Id; }
        }

        public ushort SchemaVersion
        {
            get { return Schema_Version; }
        }

        public string SemanticType
        {
            get { return Semantic_Type; }
        }

        public DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        public int Offset
        {
            get { return _offset; }
        }

        public CoinOIVolumeCandleMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Allocates a buffer of exactly headerSize plus the 72-byte block and wraps it for
        /// encoding just after the header. For example, headerSize 8 gives a 80-byte buffer with
        /// the block starting at offset 8.
        /// </summary>
        public CoinOIVolumeCandleMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        /// <summary>
        /// Sets up encoding with this schema's own block length and version. Limit then points just
        /// past the fixed block, where the group header will go.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Uses the sender's block length rather than 72, so the group header is looked for past
        /// the sender's whole block. The fixed fields are still read at their fixed offsets.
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
        /// Covers the bytes from the message start to the current Limit, so it grows as group
        /// entries are stepped through.
        /// </summary>
        public int Size
        {
            get { return _limit - _offset; }
        }

        public int Limit
        {
            get { return _limit; }
            // Every new cursor position is passed to the buffer's CheckLimit before it is stored.
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public long OpenTime
        {
            get { return _buffer.Int64GetLittleEndian(_offset + 0); }
            set { _buffer.Int64PutLittleEndian(_offset + 0, value); }
        }

        
        public long CloseTime
        {
            get { return _buffer.Int64GetLittleEndian(_offset + 8); }
            set { _buffer.Int64PutLittleEndian(_offset + 8, value); }
        }



        public ulong OpenPrice
        {
            get { return _buffer.Uint64GetLittleEndian(_offset + 16); }
            set { _buffer.Uint64PutLittleEndian(_offset + 16, value); }
        }

        
        public ulong ClosePrice
        {
            get { return _buffer.Uint64GetLittleEndian(_offset + 24); }
            set { _buffer.Uint64PutLittleEndian(_offset + 24, value); }
        }



        public long MinDelta
        {
            get { return _buffer.Int64GetLittleEndian(_offset + 32); }
            set { _buffer.Int64PutLittleEndian(_offset + 32, value); }
        }

        
        public long MaxDelta
        {
            get { return _buffer.Int64GetLittleEndian(_offset + 40); }
            set { _buffer.Int64PutLittleEndian(_offset + 40, value); }
        }



        public double OpenInterest
        {
            get { return _buffer.DoubleGetLittleEndian(_offset + 48); }
            set { _buffer.DoublePutLittleEndian(_offset + 48, value); }
        }

        
        public double MinOpenInterest
        {
            get { return _buffer.DoubleGetLittleEndian(_offset + 56); }
            set { _buffer.DoublePutLittleEndian(_offset + 56, value); }
        }

        
        public double MaxOpenInterest
        {
            get { return _buffer.DoubleGetLittleEndian(_offset + 64); }
            set { _buffer.DoublePutLittleEndian(_offset + 64, value); }
        }


        /// <summary>
        /// Each call reads a group header at the current Limit and moves Limit forward 6 bytes.
        /// Call it once per decoded message, after the fixed block, and keep the returned object.
        /// </summary>
        public PriceInfosGroup PriceInfos
        {
            get
            {
                _priceInfos.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _priceInfos;
            }
        }

        /// <summary>
        /// Writes the group header at the current Limit and reserves room for it. The caller must
        /// then call Next once per entry before setting that entry's fields.
        /// </summary>
        public PriceInfosGroup PriceInfosCount(int count)
        {
            _priceInfos.WrapForEncode(_parentMessage, _buffer, count);
            return _priceInfos;
        }
        
        public sealed class PriceInfosGroup
        {
            /// <summary>
            /// 36 bytes is four 8-byte fields plus a 4-byte Ticks at offset 32. 6 is the size of
            /// the group header that holds the block length and the entry count.
            /// </summary>
            public const int SbeBlockLength = 36;
            public const int SbeHeaderSize = 6;

            public const ulong PriceNullValue = 18446744073709551615UL;
            public const ulong PriceMinValue = 0UL;
            public const ulong PriceMaxValue = 18446744073709551614UL;
            public const ulong BidVolumeNullValue = 18446744073709551615UL;
            public const ulong BidVolumeMinValue = 0UL;
            public const ulong BidVolumeMaxValue = 18446744073709551614UL;
            public const ulong AskVolumeNullValue = 18446744073709551615UL;
            public const ulong AskVolumeMinValue = 0UL;
            public const ulong AskVolumeMaxValue = 18446744073709551614UL;
            public const ulong BetweenVolumeNullValue = 18446744073709551615UL;
            public const ulong BetweenVolumeMinValue = 0UL;
            public const ulong BetweenVolumeMaxValue = 18446744073709551614UL;
            public const int TicksNullValue = -2147483648;
            public const int TicksMinValue = -2147483647;
            public const int TicksMaxValue = 2147483647;

            /// <summary>
            /// Reads and writes the group header that sits at the parent's Limit.
            /// </summary>
            private readonly PriceInfoGroupSizeEncoding _dimensions = new PriceInfoGroupSizeEncoding();
            private CoinOIVolumeCandleMessage _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            /// <summary>
            /// The entry index starts at -1, so the first Next moves to entry 0.
            /// </summary>
            private int _index;
            /// <summary>
            /// The start of the current entry in the buffer. It is only valid after Next.
            /// </summary>
            private int _offset;

            public PriceInfosGroup()
            {
            }
            
            public void WrapForDecode(CoinOIVolumeCandleMessage parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                // The entry length comes from the header rather than SbeBlockLength, so entries of
                // another length written by a different sender are still stepped over correctly.
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = (int)_dimensions.NumInGroup;
                _actingVersion = actingVersion; 
                _index = -1;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(CoinOIVolumeCandleMessage parentMessage, DirectBuffer buffer, int count)
            {
                // The uint cast also catches negative counts. For example, -1 becomes 4294967295,
                // which is above the limit and throws.
                if ((uint)count > 4294967294u)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count outside allowed range [E110]");
                }

                _parentMessage = parentMessage;
                _buffer = buffer;
                // This uses whatever acting version the group last held, because encoding passes
                // no version in.
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = SbeBlockLength;
                _dimensions.NumInGroup = (uint)count;
                _index = -1;
                _count = count;
                _blockLength = SbeBlockLength;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public int ActingBlockLength { get { return _blockLength; } }
        
            public int Count { get { return _count; } }
        
            public bool HasNext
            {
                // With a count of 0, this is false right away.
                get { return _index + 1 < _count; }
            }

            /// <summary>
            /// Places the current entry at the parent's Limit, then moves Limit past it. For
            /// example, with a message at offset 0 and three entries, the header goes at 72 and the
            /// entries at 78, 114 and 150, leaving Limit at 186. Calling Next past the last entry
            /// throws InvalidOperationException.
            /// </summary>
            public PriceInfosGroup Next()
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
            /// Each element yielded is this same group object, moved to the next entry. Read its
            /// fields before moving the enumeration on.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }

            /// <summary>
            /// All entry fields are read at _offset, which Next sets, so access them only after
            /// Next has positioned the entry.
            /// </summary>
            public ulong Price
            {
                get { return _buffer.Uint64GetLittleEndian(_offset + 0); }
                set { _buffer.Uint64PutLittleEndian(_offset + 0, value); }
            }

            
            public ulong BidVolume
            {
                get { return _buffer.Uint64GetLittleEndian(_offset + 8); }
                set { _buffer.Uint64PutLittleEndian(_offset + 8, value); }
            }

            
            public ulong AskVolume
            {
                get { return _buffer.Uint64GetLittleEndian(_offset + 16); }
                set { _buffer.Uint64PutLittleEndian(_offset + 16, value); }
            }

            
            public ulong BetweenVolume
            {
                get { return _buffer.Uint64GetLittleEndian(_offset + 24); }
                set { _buffer.Uint64PutLittleEndian(_offset + 24, value); }
            }

            
            /// <summary>
            /// The only 4-byte field; it fills the last bytes of the 36-byte entry.
            /// </summary>
            public int Ticks
            {
                get { return _buffer.Int32GetLittleEndian(_offset + 32); }
                set { _buffer.Int32PutLittleEndian(_offset + 32, value); }
            }

        }
    }
}
