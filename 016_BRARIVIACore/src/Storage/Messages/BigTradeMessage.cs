/*
 * Encodes and decodes a binary message in place over a DirectBuffer: a fixed 8-byte little-endian
 * Time block, then a repeating group of 9-byte entries, each holding a one-byte Type, a uint32
 * Price and a uint32 Volume. The message and its nested group share one moving Limit, which marks
 * the end of everything read or written so far. The group header moves Limit by 4 bytes, and each
 * Next call moves it by the entry block length. Encoding therefore runs WrapForEncode, then Time,
 * then EntriesCount(n), then Next and the field setters for each entry; decoding runs
 * WrapForDecode, then Time, then Entries and Next.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class BigTradeMessage : BRARIVIA.Core.Sbe.ISbeMessage
    {
        public const ushort Block_Length = (ushort)8;
        public const ushort Template_Id = (ushort)110;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;

        public const string Semantic_Type = "";

        /// <summary>
        /// Set to this in the constructor and handed to the group, so the group can read and
        /// advance this message's Limit.
        /// </summary>
        private readonly BigTradeMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        /// <summary>
        /// Null is long.MinValue, so the valid range starts one above it and the sentinel lies
        /// outside that range.
        /// </summary>
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue = -9223372036854775807L;
        public const long TimeMaxValue = 9223372036854775807L;

        public const long EntriesId = 2L;

        /// <summary>
        /// One group instance is reused: each Entries or EntriesCount call rewraps it, and
        /// references taken earlier see the new state.
        /// </summary>
        private readonly EntriesGroup _entries = new EntriesGroup();

        public BigTradeMessage()
        {
            this._parentMessage = this;
        }

        public BigTradeMessage(int headerSize) : this()
        {
            // The new buffer is headerSize + 8 bytes long, and the fixed block starts right after
            // the header; headerSize 8 gives a 16-byte buffer.
            WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + BlockLength), headerSize);
        }

        public ushort BlockLength => (ushort)8;

        public ushort TemplateId => (ushort)110;

        public ushort SchemaId => (ushort)1;

        public ushort SchemaVersion => (ushort)1;

        public string SemanticType => "";

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        public int Offset
        {
            get { return _offset; }
        }

        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = BlockLength;
            this._actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// actingBlockLength comes from the message header and may exceed 8; Limit uses it, so the
        /// group is found after any extra block bytes.
        /// </summary>
        public void WrapForDecode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size 
        {
            get
            {
                // Bytes from the start of the block to the current Limit; a full encode with 2
                // entries gives 8 + 4 + 2·9 = 30.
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
                // The new limit is passed to the buffer's CheckLimit before it is stored.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public long Time
        {
            get
            {
                // Time occupies bytes 0–7 of the fixed block.
                return _buffer.Int64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 0, value);
            }
        }

        public EntriesGroup Entries
        {
            get
            {
                // Each read rewraps the group at the current Limit and advances Limit past the
                // group header, so read it once per decode, after the fixed block.
                _entries.WrapForDecode(this._parentMessage, this._buffer, this._actingVersion); return _entries;
            }
        }

        public EntriesGroup EntriesCount(int count)
        {
            // Writes the group header at the current Limit, so call it after Time is set and
            // before any entry is written.
            _entries.WrapForEncode(this._parentMessage, this._buffer, count); return _entries;
        }

        public sealed class EntriesGroup
        {
            public const int SbeBlockLength = (int)9;
            public const int SbeHeaderSize = (int)4;

            public const uint PriceNullValue = 4294967295u;
            public const uint PriceMinValue = 0u;
            public const uint PriceMaxValue = 4294967294u;

            public const uint VolumeNullValue = 4294967295u;
            public const uint VolumeMinValue = 0u;
            public const uint VolumeMaxValue = 4294967294u;

            private BigTradeMessage _parentMessage;
            private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
            private readonly BigTradeGroupSizeEncoding _dimensions = new BigTradeGroupSizeEncoding();
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;

            public EntriesGroup()
            {
            }
            public void WrapForDecode(BigTradeMessage parentMessage, BRARIVIA.Core.Sbe.DirectBuffer buffer, int actingVersion)
            {
                this._parentMessage = parentMessage;
                this._buffer = buffer;
                // The header is read at the parent's Limit, and its block length becomes the entry
                // stride.
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                // Starting at -1 makes the first Next select entry 0.
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(BigTradeMessage parentMessage, BRARIVIA.Core.Sbe.DirectBuffer buffer, int count)
            {
                // The uint cast turns negative counts into large values, so this single test keeps
                // count within 0–65534.
                if ((uint)count > 65534)
                {
                    throw new System.ArgumentOutOfRangeException("count", count, "count outside allowed range [E110]");
                }
                this._parentMessage = parentMessage;
                this._buffer = buffer;
                // _actingVersion here is whatever a previous decode left, or 0 on a fresh group.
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
                    return (_index + 1) < _count;
                }
            }

            public EntriesGroup Next()
            {
                // Throws once the last entry has been passed; HasNext tests the same condition.
                if (_index + 1 >= _count)
                {
                    throw new System.InvalidOperationException();
                }

                // Entries are laid out back to back from the parent Limit: with Limit 20 after the
                // header, entry 0 starts at 20, Limit becomes 29, and entry 1 starts at 29.
                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;

                return this;
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                // Every step yields this same instance, repositioned by Next.
                var i = this;
                while (i.HasNext)
                    yield return i.Next();
            }


            public BigTradeDataTypes Type
            {
                get
                {
                    // The raw byte is cast to BigTradeDataTypes without any range check.
                    return (BigTradeDataTypes)(_buffer.Uint8Get(_offset + 0));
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
                    // Price occupies bytes 1–4 of the entry; 4294967295 is its null value.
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
                    // Volume occupies bytes 5–8, ending at the 9-byte block length.
                    return _buffer.Uint32GetLittleEndian(_offset + 5);
                }
                set
                {
                    _buffer.Uint32PutLittleEndian(_offset + 5, value);
                }
            }

        } /* EntriesGroup */


    } /* BigTradeMessage */
} /* BRARIVIA.Core.Storage.Messages */
