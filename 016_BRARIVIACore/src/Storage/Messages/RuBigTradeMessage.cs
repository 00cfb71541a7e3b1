/*
 * Encodes and decodes one binary trade message in a DirectBuffer, following the Simple Binary
 * Encoding layout. The message is an 8-byte root block holding a little-endian 64-bit Time,
 * followed by a repeating group of 13-byte entries. The caller wraps a buffer for encoding or
 * decoding, sets or gets Time, and then reaches the group through Entries (decode) or EntriesCount
 * (encode). The group writes or reads its 4-byte header at the message's Limit, and each Next
 * moves that same Limit forward by one entry block. Steps must therefore run in that order,
 * because every position is taken from the Limit the previous step left behind.
 */
#pragma warning disable 1591

namespace BRARIVIA.Core.Storage.Messages
{
    using System;
    using BRARIVIA.Core.Sbe;

    public sealed class RuBigTradeMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)8;
        public const ushort Template_Id = (ushort)112;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        /// <summary>
        /// Always this instance, handed to the group so that the group advances this message's
        /// Limit.
        /// </summary>
        private readonly RuBigTradeMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public RuBigTradeMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Allocates exactly headerSize plus 8 bytes and wraps at headerSize, which leaves room in
        /// front for a header; with headerSize 8, the buffer is 16 bytes, Offset is 8 and Limit is
        /// 16.
        /// </summary>
        public RuBigTradeMessage(int headerSize)
            : this()
        {
            this.WrapForEncode(new DirectBuffer(headerSize + RuBigTradeMessage.Block_Length), headerSize);
        }

        public ushort BlockLength 
        { 
            get 
            { 
                return RuBigTradeMessage.Block_Length; 
            } 
        }
        
        public ushort TemplateId 
        { 
            get 
            { 
                return RuBigTradeMessage.Template_Id; 
            } 
        }

        public ushort SchemaId 
        { 
            get 
            { 
                return RuBigTradeMessage.Schema_Id; 
            } 
        }

        public ushort SchemaVersion 
        { 
            get 
            { 
                return RuBigTradeMessage.Schema_Version; 
            } 
        }

        public string SemanticType 
        { 
            get 
            { 
                return RuBigTradeMessage.Semantic_Type; 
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
        /// Encoding uses this schema's own block length and version, so Limit lands 8 bytes past
        /// offset.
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
        /// Block length and version come from the incoming header, so the root block is skipped by
        /// its sent length: offset 10 with actingBlockLength 12 gives Limit 22, where the group
        /// header is then read.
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
        /// Counts bytes from Offset to Limit, so it grows as the group header and entries move
        /// Limit forward.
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

            set
            {
                // The buffer checks the new limit before it is stored.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        /// <summary>
        /// The null marker is long.MinValue, so the valid range starts one above it.
        /// </summary>
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue = -9223372036854775807L;
        public const long TimeMaxValue = 9223372036854775807L;

        public long Time
        {
            get
            {
                // Time occupies bytes 0 to 7 of the root block.
                return _buffer.Int64GetLittleEndian(_offset + 0);
            }

            set
            {
                _buffer.Int64PutLittleEndian(_offset + 0, value);
            }
        }

        /// <summary>
        /// A single reusable cursor over the group: its offset points at the current entry, and
        /// Next moves it along.
        /// </summary>
        public sealed class EntriesGroup
        {
            private readonly BigTradeGroupSizeEncoding _dimensions = new BigTradeGroupSizeEncoding();
            private RuBigTradeMessage _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;

            public const int SbeBlockLength = 13;
            public const int SbeHeaderSize = 4;
            
            public void WrapForDecode(RuBigTradeMessage parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                // Reads the group's dimension header at the parent's current Limit; Limit then
                // steps past the 4 header bytes.
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                // An index of -1 means no entry is selected yet; the first Next selects entry 0.
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(RuBigTradeMessage parentMessage, DirectBuffer buffer, int count)
            {
                // The uint cast turns a negative count into a huge value, so -1 becomes 4294967295
                // and is rejected along with anything above 65534.
                if ((uint)count > 65534)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count outside allowed range (16 bits)");
                }

                _parentMessage = parentMessage;
                _buffer = buffer;
                // The group's _actingVersion field is passed here, and WrapForEncode does not set
                // it itself.
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = (ushort)SbeBlockLength;
                _dimensions.NumInGroup = (ushort)count;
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
                    // With a count of 3, this is true while the index is -1, 0 or 1.
                    return _index + 1 < _count;
                }
            }

            public EntriesGroup Next()
            {
                if (_index + 1 >= _count)
                {
                    throw new System.InvalidOperationException();
                }

                // The entry starts at the parent's Limit, and Limit then moves by the block
                // length. When decoding, that length comes from the header, so extra trailing
                // bytes per entry are skipped. Example with the message at offset 0: the header is
                // at 8, the first entry at 12, and the second at 25.
                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;
                
                return this;
            }

            /// <summary>
            /// Yields the same group instance on every step, positioned at successive entries.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                while (this.HasNext)
                    yield return this.Next();
            }

            /// <summary>
            /// uint.MaxValue marks null for Price, Volume and OI, so each valid maximum is one
            /// below it.
            /// </summary>
            public const uint PriceNullValue = 4294967295U;
            public const uint PriceMinValue = 0U;
            public const uint PriceMaxValue = 4294967294U;

            public const uint VolumeNullValue = 4294967295U;
            public const uint VolumeMinValue = 0U;
            public const uint VolumeMaxValue = 4294967294U;

            public const uint OINullValue = 4294967295U;
            public const uint OIMinValue = 0U;
            public const uint OIMaxValue = 4294967294U;

            public BigTradeDataTypes Type
            {
                get
                {
                    // Type is byte 0 of the entry, read as BigTradeDataTypes.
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
                    // Price fills bytes 1 to 4, Volume 5 to 8 and OI 9 to 12, which together with
                    // Type make up the 13-byte block.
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

            public uint OI
            {
                get
                {
                    return _buffer.Uint32GetLittleEndian(_offset + 9);
                }

                set
                {
                    _buffer.Uint32PutLittleEndian(_offset + 9, value);
                }
            }
        }

        /// <summary>
        /// Shared by Entries and EntriesCount, so only one group position exists per message.
        /// </summary>
        private readonly EntriesGroup _entries = new EntriesGroup();
        
        public const long EntriesId = 2;

        /// <summary>
        /// Each read re-wraps at the current Limit, so it is read once, directly after the root
        /// block; a second read would take its header from wherever Limit has since moved.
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
        /// Writes the group header at the current Limit and returns the group, whose entries are
        /// then filled by calling Next before setting each field.
        /// </summary>
        public EntriesGroup EntriesCount(int count)
        {
            _entries.WrapForEncode(_parentMessage, _buffer, count);
            return _entries;
        }
        
    }
}
#pragma warning restore 1591
