/*
 * Reads and writes a subscription filter message in the Simple Binary Encoding layout, directly
 * over a DirectBuffer, without copying it into objects. The message has an 11-byte fixed block
 * (request id, subscribe flag, instrument type, subscription type) followed by a repeating group
 * of 72-byte filter entries. Each entry holds a contract id and two 32-byte ASCII fields. The
 * parent's Limit is a shared cursor: wrapping sets it past the fixed block, opening the group
 * moves it past the 4-byte group header, and each Next moves it past one entry. Fields must
 * therefore be visited in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;


namespace BRARIVIA.Core.Sbe.Messages
{
    public sealed class SubscriptionFilterMessage2 : ISbeMessage
    {
        /// <summary>
        /// The 11 bytes are the int64 request id (8), the subscribe flag (1), the instrument type
        /// (1) and the subscription type (1).
        /// </summary>
        public const ushort Block_Length = 11;
        public const ushort Template_Id = 24;
        public const ushort Schema_Id = 1;
        public const ushort Schema_Version = 5;
        public const string Semantic_Type = "";

        /// <summary>
        /// Always this instance; it is handed to the group so the group can move the parent's
        /// Limit.
        /// </summary>
        private readonly SubscriptionFilterMessage2 __main;
        private DirectBuffer __buffer;
        private int __offset;
        private int __limit;

        /// <summary>
        /// When decoding, these may differ from Block_Length and Schema_Version, so a longer block
        /// from a sender is still skipped whole before the group header.
        /// </summary>
        private int __actingBlockLength;
        private int __actingVersion;

        public SubscriptionFilterMessage2()
        {
            __main = this;
        }

        /// <summary>
        /// headerSize is where the fixed block starts; for example headerSize 8 allocates 8 + 11 +
        /// 4 = 23 bytes.
        /// </summary>
        public SubscriptionFilterMessage2(int headerSize) : this()
        {
            // This sizes a buffer for the header, fixed block and filter group header only. The setter of Limit calls
            // CheckLimit, so any filters added later need room that this buffer may not have.
            WrapForEncode(new DirectBuffer(headerSize + Block_Length + FiltersGroup.SbeHeaderSize), headerSize);
        }

        public ushort BlockLength
        {
            get
            {
                return Block_Length;
            }
        }

        public ushort TemplateId
        {
            get
            {
                return Template_Id;
            }
        }

        public ushort SchemaId
        {
            get
            {
                return Schema_Id;
            }
        }

        public ushort SchemaVersion
        {
            get
            {
                return Schema_Version;
            }
        }

        public string SemanticType
        {
            get
            {
                return Semantic_Type;
            }
        }

        public DirectBuffer DirectBuffer
        {
            get
            {
                return __buffer;
            }
        }

        public int Offset
        {
            get
            {
                return __offset;
            }
        }

        /// <summary>
        /// Uses this class's own block length and version, so Limit lands at offset + 11.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            __buffer = buffer;
            __offset = offset;
            __actingBlockLength = Block_Length;
            __actingVersion = Schema_Version;
            Limit = offset + __actingBlockLength;
        }

        /// <summary>
        /// For example offset 8 with actingBlockLength 11 puts Limit at 19, where the group header
        /// is expected.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            __buffer = buffer;
            __offset = offset;
            __actingBlockLength = actingBlockLength;
            __actingVersion = actingVersion;
            Limit = offset + __actingBlockLength;
        }

        /// <summary>
        /// Right after wrapping this equals the acting block length; with two filters read or
        /// written it is 11 + 4 + 2 * 72 = 159.
        /// </summary>
        public int Size
        {
            get
            {
                return __limit - __offset;
            }
        }

        public int Limit
        {
            get
            {
                return __limit;
            }

            // The buffer is checked before the cursor moves, so if CheckLimit throws, __limit
            // keeps its old value.
            set
            {
                __buffer.CheckLimit(limit: value);
                __limit = value;
            }
        }

        /// <summary>
        /// The null sentinel is long.MinValue, which is why the valid minimum starts one above it.
        /// </summary>
        public const long RequestIdNullValue = -9223372036854775808L;
        public const long RequestIdMinValue = -9223372036854775807L;
        public const long RequestIdMaxValue = 9223372036854775807L;

        public long RequestId
        {
            get
            {
                // Fixed fields sit at __offset + 0, 8, 9 and 10 and never touch Limit.
                return __buffer.Int64GetLittleEndian(__offset);
            }

            set
            {
                __buffer.Int64PutLittleEndian(__offset, value);
            }
        }

        public SbeBooleanTypes IsSubscribe
        {
            get
            {
                // The raw byte is cast without checking that it names a defined enum member.
                return (SbeBooleanTypes)__buffer.Uint8Get(__offset + 8);
            }

            set
            {
                __buffer.Uint8Put(__offset + 8, (byte)value);
            }
        }

        public SbeInstrumentTypes InstrumentType
        {
            get
            {
                // Unlike the other two enum fields, this one is stored as a signed byte.
                return (SbeInstrumentTypes)__buffer.Int8Get(__offset + 9);
            }

            set
            {
                __buffer.Int8Put(__offset + 9, (sbyte)value);
            }
        }

        public SbeMarketDataSubscriptionTypes SubscriptionType
        {
            get
            {
                return (SbeMarketDataSubscriptionTypes)__buffer.Uint8Get(__offset + 10);
            }

            set
            {
                __buffer.Uint8Put(__offset + 10, (byte)value);
            }
        }

        public const long FiltersId = 2L;

        private readonly FiltersGroup __filters = new FiltersGroup();

        public FiltersGroup Filters
        {
            get
            {
                // Each read re-wraps the single shared group at the parent's current Limit and
                // adds 4 to that Limit. It should be read once, right after the fixed block, and
                // any earlier reference it returned is reset.
                __filters.WrapForDecode(__main, __main.__buffer, __actingVersion);
                return __filters;
            }
        }

        public FiltersGroup FiltersCount(int count)
        {
            // Writes the group header at the parent's current Limit and moves the Limit past it;
            // entries are then written by calling Next count times.
            __filters.WrapForEncode(__main, __main.__buffer, count);
            return __filters;
        }

        /// <summary>
        /// A reusable cursor over the filter entries: the same instance is repositioned for every
        /// entry rather than one object per entry.
        /// </summary>
        public sealed class FiltersGroup
        {
            /// <summary>
            /// 72 bytes = 8 for the contract id + 32 for the code + 32 for the exchange.
            /// </summary>
            public const int SbeBlockLength = 72;
            public const int SbeHeaderSize = 4;

            private SubscriptionFilterMessage2 __parentMessage;
            private DirectBuffer __buffer;
            private int __blockLength;
            private int __actingVersion;
            private int __count;
            /// <summary>
            /// -1 means no entry is selected yet; field accessors are only meaningful after the
            /// first Next.
            /// </summary>
            private int __index;
            /// <summary>
            /// Start of the currently selected entry.
            /// </summary>
            private int __offset;
            private readonly GroupSizeEncoding __dimensions = new GroupSizeEncoding();

            public FiltersGroup()
            {
            }

            public void WrapForDecode(SubscriptionFilterMessage2 parentMessage, DirectBuffer buffer, int actingVersion)
            {
                this.__parentMessage = parentMessage;
                this.__buffer = buffer;

                __dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                // Stepping uses the block length read from the header, not SbeBlockLength, so
                // entries of another length are still skipped correctly.
                __blockLength = __dimensions.BlockLength;
                __count = __dimensions.NumInGroup;
                __actingVersion = actingVersion;
                __index = -1;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(SubscriptionFilterMessage2 parentMessage, DirectBuffer buffer, int count)
            {
                // The uint cast turns a negative count into a large value, so negatives fail this
                // same check.
                if((uint)count > 65534) {
                    throw new ArgumentOutOfRangeException("count", count, "max allowed count is 65534");
                }
                this.__parentMessage = parentMessage;
                this.__buffer = buffer;

                __dimensions.Wrap(buffer, parentMessage.Limit,  __actingVersion);
                __dimensions.BlockLength = SbeBlockLength;
                // The cast fits because count has just been limited to 65534.
                __dimensions.NumInGroup = (ushort)count;
                __index = -1;
                __count = count;
                __blockLength = (int)SbeBlockLength;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public int ActingBlockLength
            {
                get
                {
                    return __blockLength;
                }
            }

            /// <returns>the actual count of the encoded in the message</returns>
            public int Count
            {
                get
                {
                    return __count;
                }
            }

            public bool HasNext
            {
                get
                {
                    return (__index + 1) < __count;
                }
            }

            public FiltersGroup Next()
            {
                // Stepping past the last entry throws instead of reading beyond the group.
                if ((__index + 1) >= __count) {
                    throw new InvalidOperationException();
                }

                // For example, a header at 19 leaves Limit at 23: the first entry starts at 23 and
                // Limit becomes 95, then the second starts at 95 and Limit becomes 167.
                __offset = __parentMessage.Limit;
                __parentMessage.Limit=__offset + __blockLength;
                ++__index;

                return this;
            }

            public IEnumerator GetEnumerator() {
                // Each yielded item is this same instance, moved to the next entry, so items must
                // be used before the loop advances.
                for (var i = this; i.HasNext;) yield return i.Next();
            }

            public const long ContractIdNullValue = -9223372036854775808L;
            public const long ContractIdMinValue = -9223372036854775807L;
            public const long ContractIdMaxValue = 9223372036854775807L;

            public long ContractId
            {
                get
                {
                    // The contract id is the first 8 bytes of the entry.
                    return __buffer.Int64GetLittleEndian(__offset);
                }

                set
                {
                    __buffer.Int64PutLittleEndian(__offset, value);
                }
            }

            public const byte CodeNullValue = (byte)0;
            public const byte CodeMinValue = (byte)32;
            public const byte CodeMaxValue = (byte)126;
            public const int CodeLength = 32;


            /// <summary>
            /// Reads one byte of the code, at entry bytes 8 to 39.
            /// </summary>
            public byte GetCode(int index)
            {
                if (index < 0 || index >= 32)
                {
                     throw new System.IndexOutOfRangeException("index out of range: index=" + index);
                }

                return (byte)__buffer.CharGet(__offset + 8 + (index * 1));
            }

            public void SetCode(int index, byte value)
            {
                if (index < 0 || index >= 32)
                {
                     throw new System.IndexOutOfRangeException("index out of range: index=" + index);
                }

                __buffer.CharPut(__offset + 8 + (index * 1), (byte)value);
            }

            public const string CodeCharacterEncoding = "US-ASCII";

            public int GetCode(byte[] dst, int dstOffset)
            {
                // The destination must have 32 free bytes from dstOffset; for example, a 40-byte
                // array accepts offsets 0 to 8.
                if (dstOffset < 0 || dstOffset > (dst.Length - 32))
                {
                    throw new System.IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }

                __buffer.GetBytes(__offset + 8, dst, dstOffset, 32);
                // Always copies and reports the full 32 bytes, including any trailing null bytes.
                return 32;
            }

            public void SetCode(byte[] src, int srcOffset = 0)
            {
                // srcOffset may equal src.Length, which writes zero bytes.
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new System.IndexOutOfRangeException("srcOffset out of range for copying: offset=" + srcOffset);
                }

                if(src.Length > 32) {
                    throw new System.ArgumentOutOfRangeException($"length too large for copying: length={src.Length:d} > 32");
                }

                // Only src.Length - srcOffset bytes are written, and the size limit is checked on
                // the whole of src. A 5-byte src writes entry bytes 8 to 12 and leaves the other
                // 27 code bytes as they were.
                __buffer.SetBytes(__offset + 8, src, srcOffset, src.Length - srcOffset);
            }
            public const byte ExchangeNullValue = (byte)0;
            public const byte ExchangeMinValue = (byte)32;
            public const byte ExchangeMaxValue = (byte)126;
            public const int ExchangeLength = 32;


            /// <summary>
            /// Reads one byte of the exchange, at entry bytes 40 to 71, which end the 72-byte
            /// entry.
            /// </summary>
            public byte GetExchange(int index)
            {
                if (index < 0 || index >= 32)
                {
                     throw new System.IndexOutOfRangeException("index out of range: index=" + index);
                }

                return (byte)__buffer.CharGet(__offset + 40 + (index * 1));
            }

            public void SetExchange(int index, byte value)
            {
                if (index < 0 || index >= 32)
                {
                     throw new System.IndexOutOfRangeException("index out of range: index=" + index);
                }

                __buffer.CharPut(__offset + 40 + (index * 1), (byte)value);
            }

            public const string ExchangeCharacterEncoding = "US-ASCII";

            public int GetExchange(byte[] dst, int dstOffset)
            {
                // Same rule as GetCode: 32 bytes of room are needed from dstOffset onward.
                if (dstOffset < 0 || dstOffset > (dst.Length - 32))
                {
                    throw new System.IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }

                __buffer.GetBytes(__offset + 40, dst, dstOffset, 32);
                return 32;
            }

            /// <summary>
            /// Works as SetCode does but starts at entry byte 40; for example, 3 bytes from
            /// srcOffset 0 fill bytes 40 to 42 and leave the rest unchanged.
            /// </summary>
            public void SetExchange(byte[] src, int srcOffset = 0)
            {
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new System.IndexOutOfRangeException("srcOffset out of range for copying: offset=" + srcOffset);
                }

                if(src.Length > 32) {
                    throw new System.ArgumentOutOfRangeException($"length too large for copying: length={src.Length:d} > 32");
                }

                __buffer.SetBytes(__offset + 40, src, srcOffset, src.Length - srcOffset);
            }
        }
    }
}
