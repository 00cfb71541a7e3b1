/*
 * Reads and writes a contracts list in place in a DirectBuffer using the SBE layout. That layout
 * is an 8-byte fixed block holding RequestId, then a 4-byte group header, then Count entries of 56
 * bytes each with instrument and contract figures. The message and its nested ItemsGroup share one
 * cursor, the message's Limit, which each wrap, group header and Next call moves forward. Callers
 * wrap the message first, set or read RequestId, then call ItemsCount or Items once and step
 * through entries with Next in order. The order matters because each step reads or writes wherever
 * Limit currently points.
 */
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 1591

namespace BRARIVIA.Core.Sbe.Messages
{
    /// <summary>
    /// Holds no field values of its own, only a buffer, an offset and a cursor, so one instance can
    /// be rewrapped over many messages in turn.
    /// </summary>
    public sealed class ContractsMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)8;
        public const ushort Template_Id = (ushort)12;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)5;
        public const string Semantic_Type = "";

        /// <summary>
        /// Points at this same instance and is handed to ItemsGroup, so the group moves the very
        /// Limit the message uses.
        /// </summary>
        private readonly ContractsMessage parentMessage_;
        private DirectBuffer buffer_;
        private int offset_;
        /// <summary>
        /// Absolute buffer position just past the last byte wrapped so far; it starts at the end of
        /// the fixed block and grows as the group header and entries are consumed.
        /// </summary>
        private int limit_;
        /// <summary>
        /// On decode this is the sender's block length, which may differ from 8; Limit starts after
        /// it, so a longer fixed block is skipped rather than read as the group header.
        /// </summary>
        private int actingBlockLength_;
        private int actingVersion_;

        public ContractsMessage()
        {
            parentMessage_ = this;
        }

        /// <summary>
        /// Allocates headerSize + 8 bytes and wraps for encoding at headerSize, leaving room in
        /// front for a header; e.g. headerSize 8 gives a 16-byte buffer with Limit 16.
        /// </summary>
        public ContractsMessage(int headerSize)
            : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + 8), headerSize);
        }

        public ushort BlockLength => (ushort)8;

        public ushort TemplateId => (ushort)12;

        public ushort SchemaId => (ushort)1;

        public ushort SchemaVersion => (ushort)5;

        public string SemanticType
        {
            get { return ""; }
        }

        public DirectBuffer DirectBuffer
        {
            get { return buffer_; }
        }

        public int Offset
        {
            get { return offset_; }
        }

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            buffer_ = buffer;
            offset_ = offset;
            actingBlockLength_ = BlockLength;
            actingVersion_ = SchemaVersion;
            // Setting Limit runs CheckLimit, so wrapping fails if the buffer cannot hold the whole
            // fixed block past offset.
            Limit = offset + actingBlockLength_;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            buffer_ = buffer;
            offset_ = offset;
            actingBlockLength_ = actingBlockLength;
            actingVersion_ = actingVersion;
            Limit = offset + actingBlockLength_;
        }

        public int Size
        {
            get
            {
                // Example: wrapped at offset 8 with three items encoded, Limit is 8 + 8 + 4 + 3 ×
                // 56 = 188, so Size is 180.
                return limit_ - offset_;
            }
        }

        public int Limit
        {
            get
            {
                return limit_;
            }

            set
            {
                buffer_.CheckLimit(value);
                limit_ = value;
            }
        }
        
        /// <summary>
        /// long.MinValue marks an absent RequestId, so the valid range starts one above it.
        /// </summary>
        public const long RequestIdNullValue = -9223372036854775808L;

        public const long RequestIdMinValue = -9223372036854775807L;

        public const long RequestIdMaxValue = 9223372036854775807L;

        public long RequestId
        {
            get
            {
                return buffer_.Int64GetLittleEndian(offset_ + 0);
            }

            set
            {
                buffer_.Int64PutLittleEndian(offset_ + 0, value);
            }
        }

        public const long ItemsId = 2L;

        /// <summary>
        /// A single reused group instance; each call to Items or ItemsCount rewraps it, so a
        /// reference taken earlier sees the new position.
        /// </summary>
        private readonly ItemsGroup itemsGroup_ = new ItemsGroup();

        public ItemsGroup Items
        {
            get
            {
                // Reads the group header at the current Limit, so this must come straight after
                // the fixed block and only once per wrap; a second access reads whatever bytes
                // Limit now points at.
                itemsGroup_.WrapForDecode(parentMessage_, buffer_, actingVersion_);
                return itemsGroup_;
            }
        }

        public ItemsGroup ItemsCount(int count)
        {
            // Writes the group header at the current Limit; call it after the message is wrapped
            // and before any entry is written.
            itemsGroup_.WrapForEncode(parentMessage_, buffer_, count);
            return itemsGroup_;
        }

        public sealed class ItemsGroup : IContractItemGroup
        {
            private ContractsMessage parentMessage_;
            private DirectBuffer buffer_;
            private int blockLength_;
            private int actingVersion_;
            private int count_;
            private int index_;
            private int offset_;

            /// <summary>
            /// Bytes per entry when encoding: seven 8-byte fields at offsets 0 through 48.
            /// </summary>
            public const int SbeBlockLength = 56;
            /// <summary>
            /// Size of the header (block length and entry count) that sits in front of the entries.
            /// </summary>
            public const int SbeHeaderSize = 4;
            
            private readonly GroupSizeEncoding dimensions_ = new GroupSizeEncoding();

            public void WrapForDecode(ContractsMessage parentMessage, DirectBuffer buffer, int actingVersion)
            {
                this.parentMessage_ = parentMessage;
                buffer_ = buffer;
                dimensions_.Wrap(buffer, parentMessage.Limit, actingVersion);
                // Entries are stepped by the block length the sender wrote, not by SbeBlockLength,
                // so any bytes in an entry past its first 56 are skipped over.
                blockLength_ = dimensions_.BlockLength;
                count_ = dimensions_.NumInGroup;
                actingVersion_ = actingVersion;
                // -1 means no entry is selected yet; Next must be called before any field is read
                // or written.
                index_ = -1;
                // Moves the shared cursor past the 4-byte header so the first Next lands on the
                // first entry.
                parentMessage_.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(ContractsMessage parentMessage, DirectBuffer buffer, int count)
            {
                // Checked before anything is written, so a bad count leaves the buffer and Limit
                // unchanged; the count is stored as a ushort.
                if (count < 0 || count > 65534)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count outside allowed range [0,65534]");
                }

                this.parentMessage_ = parentMessage;
                buffer_ = buffer;
                dimensions_.Wrap(buffer, parentMessage.Limit, actingVersion_);
                dimensions_.BlockLength = (ushort)SbeBlockLength;
                dimensions_.NumInGroup = (ushort)count;
                index_ = -1;
                count_ = count;
                blockLength_ = SbeBlockLength;
                // Example: a message Limit of 16 becomes 20, and the first entry will start at 20.
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            ///<summary>
            /// The acting block length of the group entry.
            ///</summary>
            public int ActingBlockLength { get { return blockLength_; } }

            ///<summary>
            /// The count of repeating entries in the group.
            ///</summary>
            public int Count { get { return count_; } }
            
            /// <summary>
            /// False at once when Count is 0.
            /// </summary>
            public bool HasNext { get { return index_ + 1 < count_; } }

            public ItemsGroup Next()
            {
                if (index_ + 1 >= count_)
                {
                    throw new InvalidOperationException();
                }

                // Entries lie back to back: with Limit 20 and block length 56, the first entry
                // sits at 20 and Limit becomes 76, then the next sits at 76 and Limit becomes 132.
                offset_ = parentMessage_.Limit;
                parentMessage_.Limit = offset_ + blockLength_;
                ++index_;

                return this;
            }
            
            /// <summary>
            /// Yields the same ItemsGroup each time, repositioned, so each entry's fields must be
            /// read before moving on; enumeration continues from the current index and moves the
            /// parent's Limit just as Next does.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }

            public const long InstrumentIdNullValue = -9223372036854775808L;

            public const long InstrumentIdMinValue = -9223372036854775807L;

            public const long InstrumentIdMaxValue = 9223372036854775807L;

            public long InstrumentId
            {
                get
                {
                    // Field offsets count from the current entry set by Next, not from the message
                    // start.
                    return buffer_.Int64GetLittleEndian(offset_ + 0);
                }

                set
                {
                    buffer_.Int64PutLittleEndian(offset_ + 0, value);
                }
            }


            public const long ContractIdNullValue = -9223372036854775808L;

            public const long ContractIdMinValue = -9223372036854775807L;

            public const long ContractIdMaxValue = 9223372036854775807L;

            public long ContractId
            {
                get
                {
                    return buffer_.Int64GetLittleEndian(offset_ + 8);
                }

                set
                {
                    buffer_.Int64PutLittleEndian(offset_ + 8, value);
                }
            }


            /// <summary>
            /// NaN marks an absent value; the bounds are the smallest positive and the largest
            /// finite double, and the setter does not enforce them.
            /// </summary>
            public const double TickSizeNullValue = double.NaN;

            public const double TickSizeMinValue = 4.9E-324d;

            public const double TickSizeMaxValue = 1.7976931348623157E308d;

            public double TickSize
            {
                get
                {
                    return buffer_.DoubleGetLittleEndian(offset_ + 16);
                }

                set
                {
                    buffer_.DoublePutLittleEndian(offset_ + 16, value);
                }
            }


            public const double TickCostNullValue = double.NaN;

            public const double TickCostMinValue = 4.9E-324d;

            public const double TickCostMaxValue = 1.7976931348623157E308d;

            public double TickCost
            {
                get
                {
                    return buffer_.DoubleGetLittleEndian(offset_ + 24);
                }

                set
                {
                    buffer_.DoublePutLittleEndian(offset_ + 24, value);
                }
            }


            public const double MinLotNullValue = double.NaN;

            public const double MinLotMinValue = 4.9E-324d;

            public const double MinLotMaxValue = 1.7976931348623157E308d;

            public double MinLot
            {
                get
                {
                    return buffer_.DoubleGetLittleEndian(offset_ + 32);
                }

                set
                {
                    buffer_.DoublePutLittleEndian(offset_ + 32, value);
                }
            }


            public const double LotSizeNullValue = double.NaN;

            public const double LotSizeMinValue = 4.9E-324d;

            public const double LotSizeMaxValue = 1.7976931348623157E308d;

            public double LotSize
            {
                get
                {
                    return buffer_.DoubleGetLittleEndian(offset_ + 40);
                }

                set
                {
                    buffer_.DoublePutLittleEndian(offset_ + 40, value);
                }
            }


            /// <summary>
            /// ulong.MaxValue marks an absent expiration, so valid values stop one below it.
            /// </summary>
            public const ulong ExpirationNullValue = 18446744073709551615UL;

            public const ulong ExpirationMinValue = 0UL;

            public const ulong ExpirationMaxValue = 18446744073709551614UL;

            public ulong Expiration
            {
                get
                {
                    return buffer_.Uint64GetLittleEndian(offset_ + 48);
                }

                set
                {
                    buffer_.Uint64PutLittleEndian(offset_ + 48, value);
                }
            }
        }
    }
}
#pragma warning restore 1591
