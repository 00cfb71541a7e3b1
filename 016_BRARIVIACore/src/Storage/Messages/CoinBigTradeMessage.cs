/*
 * Reads and writes an 8-byte root block and a repeating group, working in place over a
 * DirectBuffer at a given offset. The root block holds a little-endian Int64 Time. Each 17-byte
 * group entry holds a one-byte Type, a UInt64 Price at entry offset 1 and a UInt64 Volume at entry
 * offset 9. WrapForEncode or WrapForDecode sets Limit to the end of the root block. The nested
 * EntriesGroup then handles a 4-byte group header at that Limit and pushes the shared Limit past
 * it, then past each entry as Next is called. Entries must therefore be reached in order after the
 * root block, and Size reports the bytes between Offset and Limit.
 */
#pragma warning disable 1591

namespace BRARIVIA.Core.Storage.Messages
{
    using BRARIVIA.Core.Sbe;
    using System;
    using System.Collections.Generic;

    public sealed class CoinBigTradeMessage : ISbeMessage
    {
        public const ushort Block_Length = 8;
        public const ushort Template_Id = 111;
        public const ushort Schema_Id = 1;
        public const ushort Schema_Version = 1;
        public const string Semantic_Type = "";

        /// <summary>
        /// Holds this same instance so the nested group can move this message's Limit while it
        /// walks entries.
        /// </summary>
        private readonly CoinBigTradeMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        /// <summary>
        /// Marks the first byte after everything handled so far; the group header and each entry
        /// are placed here, so it grows as the group is traversed.
        /// </summary>
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;
        
        /// <summary>
        /// long.MinValue is reserved as the null marker, which is why the minimum valid Time is one
        /// above it.
        /// </summary>
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue = -9223372036854775807L;
        public const long TimeMaxValue = 9223372036854775807L;

        public CoinBigTradeMessage()
        {
            this._parentMessage = this;
        }

        public CoinBigTradeMessage(int headerSize) : this()
        {
            // Allocates the header, the 8-byte root block and the entries group header only, since
            // the whole buffer is written; entries need a buffer sized by their count.
            this.WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + 8 + EntriesGroup.SbeHeaderSize), headerSize);
        }

        public ushort BlockLength => (ushort)8;
        public ushort TemplateId => (ushort)111;
        public ushort SchemaId => (ushort)1;
        public ushort SchemaVersion => (ushort)1;
        public string SemanticType => "";

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer => _buffer;

        public int Offset => _offset;
        
        /// <summary>
        /// Uses the schema's own block length and version. With offset 8, Limit becomes 16, where
        /// the entries group header will be written.
        /// </summary>
        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Takes block length and version from the caller, so Limit skips a root block whose length
        /// may differ from 8 while Time is still read at offset 0.
        /// </summary>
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
        /// After decoding 3 entries from offset 0, Limit is 0 + 8 + 4 + 3 × 17 = 63, so Size is 63.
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

            // Every new Limit goes through the buffer's CheckLimit before it is stored.
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        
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
        
        private readonly EntriesGroup _entries = new EntriesGroup();

		public const long EntriesId = 2;

		/// <summary>
		/// Each read re-wraps the group at the current Limit and moves Limit 4 bytes further. The
		/// header is therefore found only while Limit still sits at the end of the root block.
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
        /// Writes the group header with the count and returns the group; the caller then calls Next
        /// once per entry before setting that entry's fields.
        /// </summary>
        public EntriesGroup EntriesCount(int count)
        {
            _entries.WrapForEncode(_parentMessage, _buffer, count);
            return _entries;
        }

        /// <summary>
        /// One reusable view per message that is repositioned onto each entry in turn rather than
        /// creating an object per entry.
        /// </summary>
        public sealed class EntriesGroup
        {
            /// <summary>
            /// Reads or writes the group header's block length and entry count at the start of the
            /// group.
            /// </summary>
            private readonly BigTradeGroupSizeEncoding _groupSizeHeader = new BigTradeGroupSizeEncoding();
            
            private CoinBigTradeMessage _parentMessage;
            private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            /// <summary>
            /// Start of the current entry, set by Next; field offsets inside an entry are relative
            /// to it.
            /// </summary>
            private int _offset;

            /// <summary>
            /// 17 bytes is 1 for Type plus 8 for Price plus 8 for Volume.
            /// </summary>
            public const int SbeBlockLength = 17;
            public const int SbeHeaderSize = 4;
            
            public void WrapForDecode(CoinBigTradeMessage parentMessage, BRARIVIA.Core.Sbe.DirectBuffer buffer, int actingVersion)
            {
                this._parentMessage = parentMessage;
                this._buffer = buffer;            
                // The header's block length, not SbeBlockLength, is used for stepping, so entries
                // written with a different length are still skipped correctly.
                _groupSizeHeader.Wrap(buffer, parentMessage.Limit, actingVersion);                
                _blockLength = _groupSizeHeader.BlockLength;
                _count = _groupSizeHeader.NumInGroup;
                _actingVersion = actingVersion;                
                // An index of -1 means positioned before the first entry; the first Next moves to
                // index 0.
                _index = -1;              
                this._parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(
               CoinBigTradeMessage parentMessage, BRARIVIA.Core.Sbe.DirectBuffer buffer, int count)
            {
                // The count is stored as a ushort, so the range check keeps it within that field.
                if (count < 0 || count > 65534)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count outside allowed range.");
                }                
                this._parentMessage = parentMessage;
                this._buffer = buffer;                
                _groupSizeHeader.Wrap(buffer, parentMessage.Limit, _actingVersion);                
                _groupSizeHeader.BlockLength = (ushort)SbeBlockLength;
                _groupSizeHeader.NumInGroup = (ushort) count;                
                _index = -1;                
                _count = count;
                _blockLength = SbeBlockLength;
                // Only the header is claimed here; each entry's 17 bytes are claimed later by
                // Next.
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
                    // With a count of 2, this is true at index -1 and at index 0, and false at
                    // index 1.
                    return (_index + 1) < _count;
                }
            }

            /// <summary>
            /// If the root block starts at 0, the header spans 8 to 11. The first entry then starts
            /// at 12 and Limit moves to 29, where the second entry begins.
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
            /// Yields the same instance each step, so an entry's fields must be read before moving
            /// to the next one.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }
                   
            /// <summary>
            /// ulong.MaxValue is the null marker, so valid prices stop one below it; Volume below
            /// follows the same rule.
            /// </summary>
            public const ulong PriceNullValue = 18446744073709551615UL;
            public const ulong PriceMinValue = 0UL;
            public const ulong PriceMaxValue = 18446744073709551614UL;
                   
            public const ulong VolumeNullValue = 18446744073709551615UL;
            public const ulong VolumeMinValue = 0UL;
            public const ulong VolumeMaxValue = 18446744073709551614UL;

            /// <summary>
            /// The byte is cast to and from BigTradeDataTypes without validation, so an undefined
            /// byte value comes back as an unnamed enum value.
            /// </summary>
            public BigTradeDataTypes Type
            {
                get
                {
                    return (BigTradeDataTypes)_buffer.Uint8Get(_offset + 0);
                }            
                set
                {
                    _buffer.Uint8Put(_offset + 0, (byte)value);
                }
            }
                    
            public ulong Price
            {
                get
                {
                    return _buffer.Uint64GetLittleEndian(_offset + 1);
                }            
                set
                {
                    _buffer.Uint64PutLittleEndian(_offset + 1, value);
                }
            }
                    
            public ulong Volume
            {
                get
                {
                    return _buffer.Uint64GetLittleEndian(_offset + 9);
                }            
                set
                {
                    _buffer.Uint64PutLittleEndian(_offset + 9, value);
                }
            }

        }
        
    }
}
