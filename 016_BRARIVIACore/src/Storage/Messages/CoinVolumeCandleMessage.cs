/*
 * Encodes and decodes a fixed 48-byte candle block followed by a repeating group of per-price
 * entries, reading and writing little-endian values in a DirectBuffer at fixed offsets from a
 * wrapped start position. Limit marks the end of what has been read or written so far. The root
 * message and the nested group share that one Limit. The group's 6-byte dimension header sits at
 * the current Limit. Each Next() moves Limit forward by one entry block, so the group is entered
 * after the root block and its entries are visited in order.
 */
using System;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class CoinVolumeCandleMessage : BRARIVIA.Core.Sbe.ISbeMessage
    {
        public const ushort Block_Length = (ushort)48;
        public const ushort Template_Id = (ushort)134;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        /// <summary>
        /// Always set to this, and handed to the group so that the group advances this message's
        /// Limit rather than keeping a position of its own.
        /// </summary>
        private readonly CoinVolumeCandleMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        /// <summary>
        /// When decoding, this comes from the caller and may differ from 48. Limit uses it, so the
        /// group is found after the block that was actually written.
        /// </summary>
        private int _actingBlockLength;
        private int _actingVersion;

        public CoinVolumeCandleMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Allocates exactly headerSize + 48 bytes and wraps for encoding at headerSize, leaving
        /// space in front of the block; for example, headerSize 8 gives a 56-byte buffer, a block
        /// at 8..55 and Limit 56.
        /// </summary>
        public CoinVolumeCandleMessage(int headerSize)
            : this()
        {
            WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength => (ushort)48;

        public ushort TemplateId => (ushort)134;

        public ushort SchemaId => (ushort)1;

        public ushort SchemaVersion => (ushort)1;

        public string SemanticType => "";

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer => _buffer;

        public int Offset => _offset;

        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            // Limit starts at the end of the root block, which is where a group header will be
            // written.
            Limit = offset + _actingBlockLength;
        }

        public void WrapForDecode(
            BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Grows as groups are wrapped and iterated; with offset 0, two entries give 48 + 6 + 2 ×
        /// 36 = 126.
        /// </summary>
        public int Size => Limit - _offset;

        public int Limit
        {
            get => _limit;
            set
            {
               // The buffer checks the new limit before it is stored.
               _buffer.CheckLimit(value);
               _limit = value;
            }
        }

        /// <summary>
        /// The null sentinel is long.MinValue, so the valid range starts one above it.
        /// </summary>
        public const long OpenTimeNullValue = -9223372036854775808L;
        public const long OpenTimeMinValue = -9223372036854775807L;
        public const long OpenTimeMaxValue = 9223372036854775807L;

        public long OpenTime
        {
            get => _buffer.Int64GetLittleEndian(_offset + 0);
            set => _buffer.Int64PutLittleEndian(_offset + 0, value);
        }

        public const long CloseTimeNullValue = -9223372036854775808L;
        public const long CloseTimeMinValue = -9223372036854775807L;
        public const long CloseTimeMaxValue = 9223372036854775807L;

        public long CloseTime
        {
            get => _buffer.Int64GetLittleEndian(_offset + 8);
            set => _buffer.Int64PutLittleEndian(_offset + 8, value);
        }

        /// <summary>
        /// Unsigned fields use ulong.MaxValue as null, which is why the maximum valid value is one
        /// less.
        /// </summary>
        public const ulong OpenPriceNullValue = 18446744073709551615UL;
        public const ulong OpenPriceMinValue = 0UL;
        public const ulong OpenPriceMaxValue = 18446744073709551614UL;

        /// <summary>
        /// Root fields sit at 8-byte steps from 0 to 40, and their total of 48 bytes matches
        /// Block_Length.
        /// </summary>
        public ulong OpenPrice
        {
            get => _buffer.Uint64GetLittleEndian(_offset + 16);
            set => _buffer.Uint64PutLittleEndian(_offset + 16, value);
        }

        public const ulong ClosePriceNullValue = 18446744073709551615UL;
        public const ulong ClosePriceMinValue = 0UL;
        public const ulong ClosePriceMaxValue = 18446744073709551614UL;

        public ulong ClosePrice
        {
            get => _buffer.Uint64GetLittleEndian(_offset + 24);
            set => _buffer.Uint64PutLittleEndian(_offset + 24, value);
        }

        public const long MinDeltaNullValue = -9223372036854775808L;
        public const long MinDeltaMinValue = -9223372036854775807L;
        public const long MinDeltaMaxValue = 9223372036854775807L;

        public long MinDelta
        {
            get => _buffer.Int64GetLittleEndian(_offset + 32);
            set => _buffer.Int64PutLittleEndian(_offset + 32, value);
        }

        public const long MaxDeltaNullValue = -9223372036854775808L;
        public const long MaxDeltaMinValue = -9223372036854775807L;
        public const long MaxDeltaMaxValue = 9223372036854775807L;

        public long MaxDelta
        {
            get => _buffer.Int64GetLittleEndian(_offset + 40);
            set => _buffer.Int64PutLittleEndian(_offset + 40, value);
        }

        public sealed class PriceInfosGroup
        {
            /// <summary>
            /// A single dimension reader and writer, re-pointed at the header each time the group
            /// is wrapped.
            /// </summary>
            private readonly PriceInfoGroupSizeEncoding _dimensions = new PriceInfoGroupSizeEncoding();
            private CoinVolumeCandleMessage _parentMessage;
            private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;

            public const int SbeBlockLength = (int)36;
            public const int SbeHeaderSize = (int)6;

            /// <summary>
            /// Reads the header at the parent's current Limit, so it must run after the root
            /// block's Limit is set. _index starts at -1, so the first Next() selects entry 0.
            /// </summary>
            public void WrapForDecode(CoinVolumeCandleMessage parentMessage, BRARIVIA.Core.Sbe.DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                // The block length comes from the header, not from SbeBlockLength, so Next() steps
                // over entries of whatever size was written.
                _blockLength = _dimensions.BlockLength;
                _count = (int)_dimensions.NumInGroup;
                _actingVersion = actingVersion;
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(CoinVolumeCandleMessage parentMessage, BRARIVIA.Core.Sbe.DirectBuffer buffer, int count)
            {
                // The cast makes negative counts huge, so they fail too; for example, -1 becomes
                // 4294967295, which exceeds the bound and throws.
                if ((uint)count > 4294967294u)
                {
                    throw new ArgumentOutOfRangeException(
                        "count", count, $"count {count} outside allowed range for numInGroup");
                }

                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                // Records the 36-byte entry size and the count in the header before Limit moves
                // past it.
                _dimensions.BlockLength = SbeBlockLength;
                _dimensions.NumInGroup = (uint)count;
                _index = -1;
                _count = count;
                _blockLength = SbeBlockLength;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public int ActingBlockLength
            {
                get { return _blockLength; }
            }

            public int Count
            {
                get { return _count; }
            }

            public bool HasNext
            {
                get { return _index + 1 < _count; }
            }

            /// <summary>
            /// Throws once all _count entries have been visited, including when the count is zero.
            /// </summary>
            public PriceInfosGroup Next()
            {
                if (_index + 1 >= _count)
                {
                    throw new System.InvalidOperationException();
                }

                // The entry starts at the current Limit, which then moves past it; after a header
                // ending at 54, entries lie at 54..89 and 90..125.
                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;

                return this;
            }

            /// <summary>
            /// Each step yields the same instance moved to the next entry, so values must be read
            /// before the next step.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                for (; HasNext;)
                    yield return Next();
            }

            public const ulong PriceNullValue = 18446744073709551615UL;
            public const ulong PriceMinValue = 0UL;
            public const ulong PriceMaxValue = 18446744073709551614UL;

            /// <summary>
            /// Entry fields sit at offsets 0, 8, 16, 24 and 32; the 4-byte Ticks makes up the
            /// 36-byte SbeBlockLength.
            /// </summary>
            public ulong Price
            {
                get { return _buffer.Uint64GetLittleEndian(_offset + 0); }
                set { _buffer.Uint64PutLittleEndian(_offset + 0, value); }
            }

            public const ulong BidVolumeNullValue = 18446744073709551615UL;
            public const ulong BidVolumeMinValue = 0UL;
            public const ulong BidVolumeMaxValue = 18446744073709551614UL;

            public ulong BidVolume
            {
                get { return _buffer.Uint64GetLittleEndian(_offset + 8); }
                set { _buffer.Uint64PutLittleEndian(_offset + 8, value); }
            }

            public const ulong AskVolumeNullValue = 18446744073709551615UL;
            public const ulong AskVolumeMinValue = 0UL;
            public const ulong AskVolumeMaxValue = 18446744073709551614UL;

            public ulong AskVolume
            {
                get { return _buffer.Uint64GetLittleEndian(_offset + 16); }
                set { _buffer.Uint64PutLittleEndian(_offset + 16, value); }
            }

            public const ulong BetweenVolumeNullValue = 18446744073709551615UL;
            public const ulong BetweenVolumeMinValue = 0UL;
            public const ulong BetweenVolumeMaxValue = 18446744073709551614UL;

            public ulong BetweenVolume
            {
                get { return _buffer.Uint64GetLittleEndian(_offset + 24); }
                set { _buffer.Uint64PutLittleEndian(_offset + 24, value); }
            }

            public const int TicksNullValue = -2147483648;
            public const int TicksMinValue = -2147483647;
            public const int TicksMaxValue = 2147483647;

            public int Ticks
            {
                get { return _buffer.Int32GetLittleEndian(_offset + 32); }
                set { _buffer.Int32PutLittleEndian(_offset + 32, value); }
            }
        }

        /// <summary>
        /// One group object is reused by both the decode getter and the encode method.
        /// </summary>
        private readonly PriceInfosGroup _priceInfos = new PriceInfosGroup();

        public const long PriceInfosId = 7L;

        /// <summary>
        /// Each read re-wraps the group at the current Limit and moves Limit past its header. It is
        /// read once per decode, after the root fields.
        /// </summary>
        public BRARIVIA.Core.Storage.Messages.CoinVolumeCandleMessage.PriceInfosGroup PriceInfos
        {
            get
            {
                _priceInfos.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _priceInfos;
            }
        }

        /// <summary>
        /// Writes the header for count entries at the current Limit. The caller then calls Next()
        /// count times and sets each entry's fields.
        /// </summary>
        public BRARIVIA.Core.Storage.Messages.CoinVolumeCandleMessage.PriceInfosGroup PriceInfosCount(int count)
        {
            _priceInfos.WrapForEncode(_parentMessage, _buffer, count);
            return _priceInfos;
        }
    }
}
