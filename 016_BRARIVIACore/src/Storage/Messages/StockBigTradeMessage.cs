    /*
     * Reads and writes a big-trade record in place over a DirectBuffer. The record starts with a
     * 9-byte fixed block: a little-endian 64-bit Time and a one-byte Ecn. An Entries group
     * follows, made of a 4-byte header giving entry length and count, then 9-byte entries of Type,
     * Price and Volume. The message and its nested group share one Limit cursor on the message.
     * Wrapping sets Limit past the fixed block, opening the group advances it by 4, and each
     * Next() advances it by one entry. Callers wrap first, use the fixed fields, then open the
     * group once and step through the entries in order.
     */
    using System;
    using BRARIVIA.Core.Sbe;
    
namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class StockBigTradeMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)9;
        public const ushort Template_Id = (ushort)113;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";
        /// <summary>
        /// Points to the instance itself so the nested group can move this message's Limit as it
        /// reads or writes entries.
        /// </summary>
        private readonly StockBigTradeMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        /// <summary>
        /// When decoding, this comes from the header and decides where the group header sits, while
        /// the fixed fields keep their offsets 0 and 8.
        /// </summary>
        private int _actingBlockLength;
        private int _actingVersion;

        public StockBigTradeMessage()
        {
            _parentMessage = this;
        }

        public StockBigTradeMessage(int headerSize) : this()
        {
            // Allocates the header, the fixed block and the entries group header only, since the
            // whole buffer is written; entries need a buffer sized by their count.
            WrapForEncode(new DirectBuffer(headerSize + Block_Length + EntriesGroup.SbeHeaderSize), headerSize);
        }

        public DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        public int Offset
        {
            get { return _offset; }
        }

        /// <summary>
        /// Uses this schema's own 9-byte block and version; with offset 8, Limit becomes 17, which
        /// is where the group header will be written.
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
        /// The sender's block length may differ from 9, and Limit skips that many bytes so the
        /// group header is found after the whole block; offset 8 with acting length 12 puts it at
        /// 20.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset,
            int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Counts bytes from the message start to the current cursor, so it grows as entries are
        /// walked: encoding at offset 8 with two entries ends at 39, giving 31 = 9 + 4 + 2 × 9.
        /// </summary>
        public int Size
        {
            get
            {
                return _limit - _offset;
            }
        }

        public int Limit
        {
            get
            {
                return _limit;
            }

            // Every cursor move goes through here, so the buffer's CheckLimit sees each new end
            // before it is stored.
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        /// <summary>
        /// The null, min and max constants are only published values; the accessors store and
        /// return raw numbers without checking them.
        /// </summary>
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue = -9223372036854775807L;
        public const long TimeMaxValue = 9223372036854775807L;

        
        public long Time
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
        public const byte EcnNullValue = (byte)255;
        public const byte EcnMinValue = (byte)0;
        public const byte EcnMaxValue = (byte)254;

        
        public byte Ecn
        {
            get
            {
                return _buffer.Uint8Get(_offset + 8);
            }
            set
            {
                _buffer.Uint8Put(_offset + 8, value);
            }
        }
        public const long EntriesId = 3L;

        /// <summary>
        /// A single reused group instance; every wrap repositions it, so a reference obtained
        /// earlier reflects the latest position.
        /// </summary>
        private readonly EntriesGroup _Entries = new EntriesGroup();

        /// <summary>
        /// Each read wraps the group at the current Limit and moves Limit past the 4-byte header,
        /// so read it once per decode, after the fixed block.
        /// </summary>
        public EntriesGroup Entries
        {
            get
            {
                _Entries.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _Entries;
            }
        }

        /// <summary>
        /// Writes the group header at the current Limit and returns the group ready for Next();
        /// each entry then extends Limit by 9, so the buffer needs count × 9 bytes beyond the
        /// header.
        /// </summary>
        public EntriesGroup EntriesCount(int count)
        {
            _Entries.WrapForEncode(_parentMessage, _buffer, count);
            return _Entries;
        }


        public ushort BlockLength
        {
            get
            {
                return (ushort)9;
            }
        }

        

        public ushort TemplateId
        {
            get
            {
                return (ushort)113;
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

        


        /// <summary>
        /// Acts as a cursor over the entries: _index starts at -1, and each Next() claims the next
        /// block-length bytes at the message Limit as the current entry.
        /// </summary>
        public sealed class EntriesGroup
        {
            public const int SbeBlockLength = 9;
            public const int SbeHeaderSize = 4;
            public const uint PriceNullValue = 4294967295u;
            public const uint PriceMinValue = 0u;
            public const uint PriceMaxValue = 4294967294u;
            public const uint VolumeNullValue = 4294967295u;
            public const uint VolumeMinValue = 0u;
            public const uint VolumeMaxValue = 4294967294u;

            private readonly BigTradeGroupSizeEncoding _dimensions = new BigTradeGroupSizeEncoding();
            private StockBigTradeMessage _parentMessage;
            private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;

            public EntriesGroup()
            {
            }
            public void WrapForDecode(StockBigTradeMessage parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;

                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                // The entry stride comes from the received header, so entries longer than 9 bytes
                // are stepped over whole while fields stay at offsets 0, 1 and 5.
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(StockBigTradeMessage parentMessage, DirectBuffer buffer, int count)
            {
                // NumInGroup is a ushort, and counts outside 0–65534 are rejected before anything
                // is written.
                if (count < 0 || count > 65534)
                {
                    throw new ArgumentOutOfRangeException(nameof(count), count, "count outside allowed range: count=" + count);
                }

                _parentMessage = parentMessage;
                _buffer = buffer;

                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = (ushort)9;
                _dimensions.NumInGroup = (ushort)count;
                _index = -1;
                _count = count;
                _blockLength = 9;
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
                get { return (_index + 1) < _count; }
            }

            /// <summary>
            /// Entries are positioned only by moving Limit, so they must be visited in order: a
            /// header at 17 gives the first entry offset 21 and Limit 30, then the second offset 30
            /// and Limit 39. With a count of 0, or past the last entry, it throws
            /// InvalidOperationException.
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
            /// Yields the same instance, repositioned each time, so an entry's fields must be read
            /// before advancing.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }

            
            public BigTradeDataTypes Type
            {
                get
                {
                    // Casts the raw byte without validation, so an unknown byte yields an enum
                    // value with no named member.
                    return (BigTradeDataTypes)_buffer.Uint8Get(_offset + 0);
                }
                set
                {
                    _buffer.Uint8Put(_offset + 0, (byte)value);
                }
            }

            
            public uint Price
            {
                get
                {
                    return _buffer.Uint32GetLittleEndian(_offset + 1);
                }
                set
                {
                    _buffer.Uint32PutLittleEndian(_offset + 1, value);
                }
            }

            
            public uint Volume
            {
                get
                {
                    return _buffer.Uint32GetLittleEndian(_offset + 5);
                }
                set
                {
                    _buffer.Uint32PutLittleEndian(_offset + 5, value);
                }
            }
        }
    }
}
