/*
 * Reads and writes one candle record straight in a DirectBuffer at a chosen offset, with no
 * copying. The record is a fixed 44-byte block of little-endian fields, followed by a repeating
 * group of 20-byte price entries. A wrap call sets the offset and puts Limit at the end of the
 * fixed block. The group's 6-byte header is then read or written at that Limit, and each Next
 * moves Limit forward by one entry, so the block, the header and the entries lie back to back. The
 * parent's Limit is the one cursor that the message and the group share.
 */
using System;
using System.Collections;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages
{
    /// <summary>
    /// Fixed fields are read and written at constant distances from _offset, so they can be set in
    /// any order; only the group depends on where Limit is.
    /// </summary>
    public sealed class VolumeCandleMessage : ISbeMessage
    {
        /// <summary>
        /// 44 is the sum of the field sizes: two 8-byte times plus seven 4-byte values (8+8+7*4).
        /// The last field, at offset 40, ends at 44.
        /// </summary>
        public const ushort Block_Length = (ushort)44;
        public const ushort Template_Id = (ushort)133;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        /// <summary>
        /// Points at this same instance. It is handed to the group so the group can move this
        /// message's Limit.
        /// </summary>
        private readonly VolumeCandleMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        /// <summary>
        /// On decode these come from the caller rather than the constants, so a block written with
        /// a different length is still skipped correctly.
        /// </summary>
        int _actingBlockLength;
        int _actingVersion;

        public VolumeCandleMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// The buffer holds only the header space and the fixed block, with no bytes past
        /// headerSize+44 for group entries.
        /// </summary>
        public VolumeCandleMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get
            {
                return (ushort)44;
            }
        }

        public ushort TemplateId
        {
            get
            {
                return (ushort)133;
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

        public DirectBuffer DirectBuffer
        {
            get
            {
                return _buffer;
            }
        }

        public int Offset
        {
            get
            {
                return _offset;
            }
        }

        /// <summary>
        /// Uses this type's own length and version. For example, offset 8 gives Limit 52, which is
        /// where PriceInfosCount will write the group header.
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
        /// Limit follows the length the writer used, not the length 44. For example,
        /// actingBlockLength 48 at offset 0 puts Limit at 48, so 4 unknown trailing bytes are
        /// skipped before the group header.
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
        /// Counts the bytes from the offset to the current Limit, so it grows as group entries are
        /// walked. With 2 entries encoded at offset 0 it is 44+6+2*20 = 90.
        /// </summary>
        public int Size
        {
            get
            {
                return _limit - _offset;
            }
        }

        /// <summary>
        /// The value is passed to the buffer's CheckLimit before it is stored, so _limit changes
        /// only after that call returns.
        /// </summary>
        public int Limit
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

        /// <summary>
        /// For signed fields the null marker is the type's minimum and the valid range starts one
        /// above it. The getters and setters do not check these constants.
        /// </summary>
        public const long OpenTimeNullValue = -9223372036854775808L;
        public const long OpenTimeMinValue = -9223372036854775807L;
        public const long OpenTimeMaxValue = 9223372036854775807L;

        public long OpenTime
        {
            get
            {
                // Each field's distance from _offset is the sum of the field sizes before it;
                // OpenTime starts the block at 0.
                return _buffer.Int64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 0, value);
            }
        }


        public const long CloseTimeNullValue = -9223372036854775808L;
        public const long CloseTimeMinValue = -9223372036854775807L;
        public const long CloseTimeMaxValue = 9223372036854775807L;

        public long CloseTime
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 8);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 8, value);
            }
        }


        /// <summary>
        /// For unsigned fields the null marker is the type's maximum, so the valid range ends one
        /// below it.
        /// </summary>
        public const uint OpenPriceNullValue = 4294967295u;
        public const uint OpenPriceMinValue = 0u;
        public const uint OpenPriceMaxValue = 4294967294u;

        public uint OpenPrice
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 16);
            }
            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 16, value);
            }
        }


        public const uint ClosePriceNullValue = 4294967295u;
        public const uint ClosePriceMinValue = 0u;
        public const uint ClosePriceMaxValue = 4294967294u;

        public uint ClosePrice
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 20);
            }
            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 20, value);
            }
        }


        public const int MinDeltaNullValue = -2147483648;
        public const int MinDeltaMinValue = -2147483647;
        public const int MinDeltaMaxValue = 2147483647;

        public int MinDelta
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 24);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 24, value);
            }
        }


        public const int MaxDeltaNullValue = -2147483648;
        public const int MaxDeltaMinValue = -2147483647;
        public const int MaxDeltaMaxValue = 2147483647;

        public int MaxDelta
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 28);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 28, value);
            }
        }


        public const uint OpenInterestNullValue = 4294967295u;
        public const uint OpenInterestMinValue = 0u;
        public const uint OpenInterestMaxValue = 4294967294u;

        public uint OpenInterest
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 32);
            }
            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 32, value);
            }
        }


        public const uint MinOpenInterestNullValue = 4294967295u;
        public const uint MinOpenInterestMinValue = 0u;
        public const uint MinOpenInterestMaxValue = 4294967294u;

        public uint MinOpenInterest
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 36);
            }
            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 36, value);
            }
        }


        public const uint MaxOpenInterestNullValue = 4294967295u;
        public const uint MaxOpenInterestMinValue = 0u;
        public const uint MaxOpenInterestMaxValue = 4294967294u;

        public uint MaxOpenInterest
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 40);
            }
            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 40, value);
            }
        }


        public const long PriceInfosId = 10L;

        /// <summary>
        /// A single group instance is reused. Every call to PriceInfos or PriceInfosCount rewraps
        /// and returns this same object.
        /// </summary>
        private readonly PriceInfosGroup _priceInfos = new PriceInfosGroup();

        /// <summary>
        /// Each access reads the group header at the current Limit and moves Limit past it. Take it
        /// once per decode pass, right after WrapForDecode, and keep the returned object.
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
        /// Writes the group header at the current Limit. Call it right after WrapForEncode, before
        /// anything else advances Limit.
        /// </summary>
        public PriceInfosGroup PriceInfosCount(int count)
        {
            _priceInfos.WrapForEncode(_parentMessage, _buffer, count);
            return _priceInfos;
        }

        public sealed class PriceInfosGroup
        {
            private VolumeCandleMessage _parentMessage;
            private DirectBuffer _buffer;
            private readonly PriceInfoGroupSizeEncoding _dimensions = new PriceInfoGroupSizeEncoding();
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;

            /// <summary>
            /// Five 4-byte fields per entry.
            /// </summary>
            public const int SbeBlockLength = 20;
            /// <summary>
            /// The header holds a ushort block length and a uint count, 2+4 bytes.
            /// </summary>
            public const int SbeHeaderSize = 6;		

            public void WrapForDecode(VolumeCandleMessage parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                // The entry size is taken from the header rather than from SbeBlockLength, so
                // entries written with a different size are still stepped over whole.
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = (int)_dimensions.NumInGroup;
                _actingVersion = actingVersion;
                _index = -1;
                // Moves Limit past the header so the first Next lands on the first entry.
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(VolumeCandleMessage parentMessage, DirectBuffer buffer, int count)
            {
                // A negative count is rejected before anything is written to the buffer.
                if (count < 0 || count > 4294967294u)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count outside allowed range");
                }

                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                // Stores the entry size and count in the header that sits at the parent's current
                // Limit.
                _dimensions.BlockLength = (ushort)SbeBlockLength;
                _dimensions.NumInGroup = (uint)count;
                _index = -1;
                _count = count;
                _blockLength = SbeBlockLength;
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

            public bool HasNext
            {
                get
                {
                    // With count 2 and _index starting at -1, this is true before the first and
                    // second Next and false once _index reaches 1. With count 0 it is false at
                    // once.
                    return (_index + 1) < _count;
                }
            }

            /// <summary>
            /// The current entry starts at the parent's Limit, and Limit then moves past it.
            /// Example: Limit 50 after the header gives the first entry at 50 with Limit 70, then
            /// the second entry at 70 with Limit 90.
            /// </summary>
            public PriceInfosGroup Next()
            {
                // Calling past the last entry throws and leaves Limit and _index unchanged.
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
            /// Yields the same object each step, moved to the next entry, so read an entry's values
            /// before moving on.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }
            public const uint PriceNullValue = 4294967295u;
            public const uint PriceMinValue = 0u;
            public const uint PriceMaxValue = 4294967294u;

            /// <summary>
            /// Entry fields are read relative to _offset, which only Next sets, so call Next before
            /// touching any of them.
            /// </summary>
            public uint Price
            {
                get
                {
                    return _buffer.Uint32GetLittleEndian(_offset + 0);
                }
                set
                {
                    _buffer.Uint32PutLittleEndian(_offset + 0, value);
                }
            }


            public const uint BidVolumeNullValue = 4294967295u;
            public const uint BidVolumeMinValue = 0u;
            public const uint BidVolumeMaxValue = 4294967294u;

            public uint BidVolume
            {
                get
                {
                    return _buffer.Uint32GetLittleEndian(_offset + 4);
                }
                set
                {
                    _buffer.Uint32PutLittleEndian(_offset + 4, value);
                }
            }


            public const uint AskVolumeNullValue = 4294967295u;
            public const uint AskVolumeMinValue = 0u;
            public const uint AskVolumeMaxValue = 4294967294u;

            public uint AskVolume
            {
                get
                {
                    return _buffer.Uint32GetLittleEndian(_offset + 8);
                }
                set
                {
                    _buffer.Uint32PutLittleEndian(_offset + 8, value);
                }
            }


            public const uint BetweenVolumeNullValue = 4294967295u;
            public const uint BetweenVolumeMinValue = 0u;
            public const uint BetweenVolumeMaxValue = 4294967294u;

            public uint BetweenVolume
            {
                get
                {
                    return _buffer.Uint32GetLittleEndian(_offset + 12);
                }
                set
                {
                    _buffer.Uint32PutLittleEndian(_offset + 12, value);
                }
            }


            public const int TicksNullValue = -2147483648;
            public const int TicksMinValue = -2147483647;
            public const int TicksMaxValue = 2147483647;

            /// <summary>
            /// The one signed field in an entry; its null marker is int.MinValue instead of the
            /// unsigned maximum.
            /// </summary>
            public int Ticks
            {
                get
                {
                    return _buffer.Int32GetLittleEndian(_offset + 16);
                }
                set
                {
                    _buffer.Int32PutLittleEndian(_offset + 16, value);
                }
            }
        }
    }
}
