#pragma warning disable 1591

namespace BRARIVIA.Core.Sbe.Messages
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;

    /// <summary>
    /// MarketData update message
    /// </summary>
    public sealed class MarketDataUpdateMessage : ISbeMessage
    {
        public const ushort Block_Length = 16;
        public const ushort Template_Id = 31;
        public const ushort Schema_Id = 1;
        public const ushort Schema_Version = 5;
        public const string Semantic_Type = "";

        private readonly MarketDataUpdateMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public MarketDataUpdateMessage()
        {
            // Nested groups reach Limit through this reference, so moving Limit inside a group
            // moves it for the whole message.
            _parentMessage = this;
        }


        public MarketDataUpdateMessage(int headerSize)
            : this()
        {
            // The buffer holds the header gap, the fixed block and the group header only, since
            // the whole buffer is sent; entries need a buffer sized by their count.
            WrapForEncode(new DirectBuffer(headerSize + Block_Length + EntriesGroup.SbeHeaderSize), headerSize);
        }

        public ushort BlockLength
        {
            get => Block_Length;
        }

        public ushort TemplateId
        {
            get => Template_Id;
        }

        public ushort SchemaId
        {
            get => Schema_Id;
        }

        public ushort SchemaVersion
        {
            get => Schema_Version;
        }

        public string SemanticType
        {
            get => Semantic_Type;
        }

        public DirectBuffer DirectBuffer
        {
            get => _buffer;
        }

        /// <summary>
        /// The offset the message is being stored at.
        /// </summary>
        public int Offset
        {
            get => _offset;
        }

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = Block_Length;
            _actingVersion = SchemaVersion;
            // Limit starts at the end of the fixed block. Groups are laid out from that point.
            Limit = offset + _actingBlockLength;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            // Decoding uses the block length taken from the header, not Block_Length, so fields
            // added later in a version are skipped.
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// The size of the message if the encoded flyweight as currently wrapped. Only valid when encoding is complete into the buffer.
        /// </summary>
        public int Size
        {
            // Size is only meaningful after every group has been walked or written, because Limit
            // grows as entries are visited.
            get => _limit - _offset;
        }

        /// <summary>
        /// The limit of the encoded message within the buffer. Only valid when the message has been fully written.
        /// </summary>
        public int Limit
        {
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }

            get => _limit;
        }

        /// <summary>
        /// This is long.MinValue, which marks an absent id. That is why the lowest valid id is one
        /// above it.
        /// </summary>
        public const long ContractIdNullValue = -9223372036854775808L;

        public const long ContractIdMinValue = -9223372036854775807L;

        public const long ContractIdMaxValue = 9223372036854775807L;

        public long ContractId
        {
            get => _buffer.Int64GetLittleEndian(_offset);
            set => _buffer.Int64PutLittleEndian(_offset, value);
        }


        /// <summary>
        /// ulong.MaxValue marks an absent time.
        /// </summary>
        public const ulong TimeNullValue = 18446744073709551615UL;

        public const ulong TimeMinValue = 0UL;

        public const ulong TimeMaxValue = 18446744073709551614UL;

        public ulong Time
        {
            // Time follows the 8-byte ContractId. Together they fill the 16-byte fixed block.
            get => _buffer.Uint64GetLittleEndian(_offset + 8);
            set => _buffer.Uint64PutLittleEndian(_offset + 8, value);
        }


        public const long EntriesId = 2L;

        private readonly EntriesGroup _entries = new EntriesGroup();

        /// <summary>
        /// repeating group of levels for the template
        /// @return a reference to the EntriesGroup
        /// </summary>
        public EntriesGroup Entries
        {
            get
            {
                // Every read of Entries re-reads the group header at the current Limit and moves
                // Limit past it. Read it once, right after ContractId and Time, and again only
                // after rewrapping the message.
                _entries.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _entries;
            }
        }

        /// <summary>
        /// repeating group of levels for the template
        /// </summary>
        /// <returns>a reference to the EntriesGroup</returns>
        /// <param name="count">of records to be written in the group.</param>
        public EntriesGroup EntriesCount(int count)
        {
            // Call this only after the fixed block has been wrapped, and only once per message.
            // The group header is written at the current Limit, so each call appends another
            // header.
            _entries.WrapForEncode(_parentMessage, _buffer, count);
            return _entries;
        }

        /// <summary>
        /// repeating group of levels for the template
        /// </summary>
        public sealed class EntriesGroup
        {
            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();
            private MarketDataUpdateMessage _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;
            public const int SbeBlockLength = 19;
            public const int SbeHeaderSize = 4;

            public EntriesGroup()
            {
            }

            public void WrapForDecode(MarketDataUpdateMessage parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                // The block length comes from the wire, not from SbeBlockLength, so entries
                // written by a newer schema with extra trailing fields are still stepped over
                // correctly.
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                _index = -1;
                // The group header is 4 bytes, so the first entry starts right after it. For
                // example, a message at offset 8 with a 16-byte block puts the header at 24 and
                // the first entry at 28.
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(MarketDataUpdateMessage parentMessage, DirectBuffer buffer, int count)
            {
                // 65534 is the most a ushort NumInGroup can hold while 65535 stays free, so the
                // count fits the two-byte header field.
                if (count < 0 || count > 65534)
                {
                    throw new System.ArgumentOutOfRangeException("count", count, "count outside of allowed range [E110]");
                }

                _parentMessage = parentMessage;
                _buffer = buffer;
                // The fields of this group are never set for encoding, so this passes 0 unless an
                // earlier decode wrap set it.
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = SbeBlockLength;
                _dimensions.NumInGroup = (ushort)count;
                _index = -1;
                _count = count;
                _blockLength = SbeBlockLength;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public int ActingBlockLength
            {
                get => _blockLength;
            }

            /// <summary>
            /// The number of records in the group.
            /// </summary>
            public int Count
            {
                get => _count;
            }

            /// <summary>
            /// True if the group has more records, otherwise false.
            /// </summary>
            public bool HasNext
            {
                get => _index + 1 < _count;
            }

            /// <summary>
            /// Move to the next entry in the group if it exists and return a reference to it.
            /// </summary>
            /// <returns></returns>
            public EntriesGroup Next()
            {
                // Stepping past the last entry throws instead of reading beyond the group.
                if (_index + 1 >= _count)
                {
                    throw new System.InvalidOperationException();
                }

                // Entries sit back to back. Each Next claims the next block at the message Limit,
                // so entries must be visited in order, and the group must be walked to its end
                // before anything that follows it is read or written.
                _offset = _parentMessage.Limit;
                // With a 19-byte block, entries begin at Limit, Limit+19, Limit+38 and so on. The
                // Limit setter checks that each block fits in the buffer.
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;

                return this;
            }

            /// <summary>
            /// The enumerator advances the same shared cursor as Next, so it can run only once per
            /// wrap.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }

            /// <summary>
            /// NaN marks an absent price, so test for it with double.IsNaN. Comparing with == is
            /// always false.
            /// </summary>
            public const double PriceNullValue = double.NaN;

            public const double PriceMinValue = 4.9E-324d;

            public const double PriceMaxValue = 1.7976931348623157E308d;
            /// <summary>
            /// floating point field
            /// </summary>
            public double Price
            {
                get => _buffer.DoubleGetLittleEndian(_offset + 0);
                set => _buffer.DoublePutLittleEndian(_offset + 0, value);
            }


            public const double VolumeNullValue = double.NaN;

            public const double VolumeMinValue = 4.9E-324d;

            public const double VolumeMaxValue = 1.7976931348623157E308d;
            /// <summary>
            /// floating numbers 
            /// </summary>
            public double Volume
            {
                get => _buffer.DoubleGetLittleEndian(_offset + 8);
                set => _buffer.DoublePutLittleEndian(_offset + 8, value);
            }


            /// <summary>
            /// The byte is cast as it is, so a value that no enum member names still comes back
            /// unchanged.
            /// </summary>
            public SbeMarketDataTypes Type
            {
                get => (SbeMarketDataTypes)_buffer.Uint8Get(_offset + 16);
                set => _buffer.Uint8Put(_offset + 16, (byte)value);
            }


            public SbeMarketDataUpdateActions Action
            {
                get => (SbeMarketDataUpdateActions)_buffer.Uint8Get(_offset + 17);
                set => _buffer.Uint8Put(_offset + 17, (byte)value);
            }


            /// <summary>
            /// 255 marks an absent channel, which leaves 0 to 254 as valid numbers.
            /// </summary>
            public const byte EcnNullValue = (byte)255;

            public const byte EcnMinValue = (byte)0;

            public const byte EcnMaxValue = (byte)254;

            /// <summary>
            /// market data ecn,  0 = ecn 0 - main, 1 = ecn 1 -additional
            /// </summary>
            public byte Ecn
            {
                get => _buffer.Uint8Get(_offset + 18);
                set => _buffer.Uint8Put(_offset + 18, value);
            }
        }
    }
}
