/*
 * Reads and writes a big-trade message in a DirectBuffer: an 8-byte root block that holds Time,
 * then a repeating group of 25-byte entries, each with a type byte, price, volume and an
 * open-interest double. The message's Limit acts as one cursor that moves forward through the
 * buffer. Wrapping sets it to the end of the root block. Wrapping the group writes or reads a
 * 4-byte size header at Limit and moves past it, and each Next call claims the next entry block.
 * To encode, wrap the message, set Time, call EntriesCount(n), then call Next and set fields once
 * per entry. To decode, wrap, read Entries once, and iterate in order.
 */
using System;
using System.Collections;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class CoinOIBigTradeMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)8;
        public const ushort Template_Id = (ushort)114;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        /// <summary>
        /// Handed to the group so it can read and move this message's Limit.
        /// </summary>
        private readonly CoinOIBigTradeMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public CoinOIBigTradeMessage()
        {
            _parentMessage = this;
        }

        public CoinOIBigTradeMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + BlockLength), headerSize);
        }

        public ushort BlockLength
        {
            get { return (ushort)8; }
        }

        public ushort TemplateId
        {
            get { return (ushort)114; }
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
            get { return string.Empty; }
        }

        public DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        public int Offset
        {
            get { return _offset; }
        }

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            get { return _limit - _offset; }
        }

        public int Limit
        {
            get { return _limit; }
            set { _buffer.CheckLimit(value); _limit = value; }
        }

        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue = -9223372036854775807L;
        public const long TimeMaxValue = 9223372036854775807L;

        /// <summary>
        /// Time event occurred as ticks in UTC timezone
        /// </summary>
        public long Time
        {
            get { return _buffer.Int64GetLittleEndian(_offset + 0); }
            set { _buffer.Int64PutLittleEndian(_offset + 0, value); }
        }

        public const long EntriesId = 2L;

        /// <summary>
        /// One reusable group instance; each access re-wraps it, so it always reflects the latest
        /// position.
        /// </summary>
        private readonly EntriesGroup _entries = new EntriesGroup();
        
        /// <summary>
        /// Each get reads a group header at the current Limit and moves Limit forward 4 bytes. Read
        /// it once, right after the root block: a second call would treat the first entry's bytes
        /// as a header.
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
        /// Writes the group header with this count at the current Limit; call it after the root
        /// fields and before writing any entry.
        /// </summary>
        public EntriesGroup EntriesCount(int count)
        {
            _entries.WrapForEncode(_parentMessage, _buffer, count);
            return _entries;
        }

        public sealed class EntriesGroup
        {
            /// <summary>
            /// 25 = 1 type byte + 8 price + 8 volume + 8 open interest.
            /// </summary>
            public const int SbeBlockLength = 25;
            /// <summary>
            /// The size header holds a ushort block length and a ushort count.
            /// </summary>
            public const int SbeHeaderSize = 4;
            private CoinOIBigTradeMessage _parentMessage;
            private DirectBuffer _buffer;
            private readonly BigTradeGroupSizeEncoding _dimensions = new BigTradeGroupSizeEncoding();
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;
            
            /// <summary>
            /// The block length and count come from the header. The block length is the step
            /// between entries, so entries written with a different block length are still crossed
            /// correctly. _index starts at -1 so the first Next selects entry 0.
            /// </summary>
            public void WrapForDecode(CoinOIBigTradeMessage parentMessage, DirectBuffer buffer, int actingVersion)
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

            public void WrapForEncode(CoinOIBigTradeMessage parentMessage, DirectBuffer buffer, int count)
            {
                // The count is stored as a ushort, so it is range-checked before the cast.
                if (count < 0 || count > 65534)
                {
                    throw new System.ArgumentOutOfRangeException("count", count, "count outside allowed range: [Min=0, Max=65534]");
                }

                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                // The header records the 25-byte entry length and the count so a decoder can walk
                // the entries.
                _dimensions.BlockLength = (ushort)25;
                _dimensions.NumInGroup = (ushort)count;
                _index = -1;
                _count = count;
                _blockLength = 25;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
            
            public int ActingBlockLength
            {
                get { return _blockLength; }
            }

            /// <summary>
            /// The number of entries per update.
            /// </summary>
            public int Count
            {
                get { return _count; }
            }

            public bool HasNext
            {
                get { return (_index + 1) < _count; }
            }

            /// <summary>
            /// Points _offset at the current Limit and moves Limit one block on. For example,
            /// encoding at offset 0: the root ends at 8, the header takes 8–11, the first Next
            /// gives _offset 12 and Limit 37, and the second gives 37 and 62. Calling past Count
            /// throws. Field accessors act only on the entry last chosen, so entries must be
            /// visited in order.
            /// </summary>
            public EntriesGroup Next()
            {
                if (_index + 1 >= _count)
                {
                    throw new System.InvalidOperationException();
                }

                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;

                return this;
            }

            /// <summary>
            /// Yields the same instance each time, moved forward, so a yielded value is only valid
            /// until the next step.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                for(;HasNext;)
                {
                    yield return Next();
                }
            }
            
            public const ulong PriceNullValue = 18446744073709551615UL;
            public const ulong PriceMinValue = 0UL;
            public const ulong PriceMaxValue = 18446744073709551614UL;

            /// <summary>
            /// A price level of big trade
            /// </summary>
            public ulong Price
            {
                // The price follows the type byte at the start of the entry.
                get { return _buffer.Uint64GetLittleEndian(_offset + 1); }
                set { _buffer.Uint64PutLittleEndian(_offset + 1, value); }
            }

            public const ulong VolumeNullValue = 18446744073709551615UL;
            public const ulong VolumeMinValue = 0UL;
            public const ulong VolumeMaxValue = 18446744073709551614UL;

            /// <summary>
            /// A volume level of big trade
            /// </summary>
            public ulong Volume
            {
                get { return _buffer.Uint64GetLittleEndian(_offset + 9); }
                set { _buffer.Uint64PutLittleEndian(_offset + 9, value); }
            }

            public const double OpenInterestNullValue = double.NaN;
            /// <summary>
            /// The minimum is the smallest positive double, and NaN is the null sentinel, so the
            /// check for null must use double.IsNaN, since NaN never compares equal.
            /// </summary>
            public const double OpenInterestMinValue = 5e-324;
            public const double OpenInterestMaxValue = 1.7976931348623157e+308;

            public double OpenInterest
            {
                get { return _buffer.DoubleGetLittleEndian(_offset + 17); }
                set { _buffer.DoublePutLittleEndian(_offset + 17, value); }
            }

            /// <summary>
            /// Byte 0 of each entry; the cast does no validation of unknown values.
            /// </summary>
            public BigTradeDataTypes Type
            {
                get { return (BigTradeDataTypes)_buffer.Uint8Get(_offset + 0); }
                set { _buffer.Uint8Put(_offset + 0, (byte)value); }
            }
        }
    }
}
