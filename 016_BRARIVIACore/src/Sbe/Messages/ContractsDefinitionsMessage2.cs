/*
 * Reads and writes a binary message in a DirectBuffer, with no per-field objects: an 8-byte fixed
 * block holding a request id, then a repeating group of contract entries. The group has a 4-byte
 * header and 177 bytes per entry. To encode, wrap for encode, set RequestId, call ItemsCount(n),
 * then call Next() n times, filling each entry after each call. To decode, wrap for decode, read
 * RequestId, take Items once, then call Next() while HasNext. The message and its group share a
 * single cursor, the message's Limit, and each group header and each Next() advance it, so the
 * parts must be visited in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRARIVIA.Core.Sbe.Messages
{
    public sealed class ContractsDefinitionsMessage2 : ISbeMessage
    {
    	public const ushort Block_Length = 8;
    	public const ushort Template_Id = 10;
    	public const ushort Schema_Id = 1;
    	public const ushort Schema_Version = 5;
    	public const string Semantic_Type = "";
    
        /// <summary>
        /// Always this instance; the nested group receives it so that moving through entries
        /// advances this message's Limit.
        /// </summary>
        private readonly ContractsDefinitionsMessage2 _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        /// <summary>
        /// Set from BlockLength when encoding and from the caller when decoding; the group header
        /// is read or written at offset plus this value.
        /// </summary>
        private int _actingBlockLength;
        private int _actingVersion;
    
        public ContractsDefinitionsMessage2()
        {
            _parentMessage = this;
        }
        
        /// <summary>
        /// Builds a standalone message that owns its buffer and is already wrapped for encoding
        /// just after a header of headerSize bytes.
        /// </summary>
        public ContractsDefinitionsMessage2(int headerSize) : this()
        {
    		// The buffer is sized for the header, the 8-byte fixed block and the group header only,
    		// since the whole buffer is sent; entries need a buffer sized by their count.
    		WrapForEncode(new DirectBuffer(headerSize + Block_Length + ItemsGroup.SbeHeaderSize), headerSize);
        }
        
        public ushort BlockLength
        {
            get { return (ushort)8; }
        }
        
        public ushort TemplateId
        {
            get { return (ushort)10; }
        }
        
        public ushort SchemaId
        {
            get { return (ushort)1; }
        }
        
        public ushort SchemaVersion
        {
            get { return (ushort)5; }
        }
    
        public string SemanticType
        {
            get { return ""; }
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
        /// Sets the cursor to offset + 8, so the group header goes right after RequestId, e.g.
        /// offset 8 gives Limit 16.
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
        /// The acting block length comes from the sender's header, so a fixed block longer than 8
        /// bytes is stepped over and the group header is still found.
        /// </summary>
        public void WrapForDecode(
            DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }
    
        /// <summary>
        /// Counts bytes from the message start to the cursor, not the total buffer size; with
        /// offset 8 and two encoded entries, Limit is 374 and Size is 366.
        /// </summary>
        public int Size
        {
            get
            {
                return _limit - _offset;
            }
        }
        
        /// <summary>
        /// Every move of the cursor goes through this setter, so the buffer's CheckLimit sees each
        /// new end position before it is stored.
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
        /// The null value is long.MinValue, so the valid range starts one above it.
        /// </summary>
        public const long RequestIdNullValue = -9223372036854775808L;
        public const long RequestIdMinValue = -9223372036854775807L;
        public const long RequestIdMaxValue = 9223372036854775807L;
    
        /// <summary>
        /// Stored little-endian in the first 8 bytes of the fixed block, at a position that does
        /// not depend on the cursor.
        /// </summary>
        public long RequestId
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
    
        public const long ItemsId = 2;
        private readonly ItemsGroup _items = new ItemsGroup();

        /// <summary>
        /// Each get rewraps the group and reads its header at the current Limit, then moves Limit
        /// past it, so take this once per decode, after wrapping; a second get reads a header at
        /// the wrong place.
        /// </summary>
        public ItemsGroup Items
        {
            get
            {
                _items.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _items;
            }
        }

        /// <summary>
        /// Writes the group header at the current Limit and returns the group ready for Next();
        /// call it once, after WrapForEncode.
        /// </summary>
        public ItemsGroup ItemsCount(int count)
        {
            _items.WrapForEncode(_parentMessage, _buffer, count);
            return _items;
        }

        /// <summary>
        /// One reusable cursor over the entries, not a collection: Next() and the enumerator return
        /// this same instance, repositioned, so read or write an entry's fields before advancing.
        /// </summary>
        public sealed class ItemsGroup : IContractDefinitionItemGroup, IContractItemGroup
        {
            /// <summary>
            /// Entry layout in bytes: ContractId 0–7, Code 8–39, Exchange 40–71, Name 72–135, Type
            /// 136, TickSize 137, TickCost 145, MinLot 153, LotSize 161, Expiration 169–176. Fields
            /// are packed without padding, which is how the total comes to 177.
            /// </summary>
            public const int SbeBlockLength = 177;
            public const int SbeHeaderSize = 4;
            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();
            private ContractsDefinitionsMessage2 _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;
    
            public ItemsGroup()
            {
            }
            /// <summary>
            /// Takes the per-entry length and the count from the wire header rather than from
            /// SbeBlockLength, so entries written with a different block length are still stepped
            /// over correctly.
            /// </summary>
            public void WrapForDecode(ContractsDefinitionsMessage2 parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                // Starts at -1 so that the first Next() selects entry 0.
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
    
            /// <summary>
            /// The count is checked before anything is written, so a bad count leaves the buffer
            /// and Limit unchanged; counts 0 through 65534 fit the ushort header.
            /// </summary>
            public void WrapForEncode(ContractsDefinitionsMessage2 parentMessage, DirectBuffer buffer, int count)
            {
                if (count < 0 || count > 65534)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count outside allowed range");
                }
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = (ushort)SbeBlockLength;
                _dimensions.NumInGroup = (ushort)count;
                _index = -1;
                _count = count;
                _blockLength = SbeBlockLength;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public int ActingBlockLength { get { return _blockLength; } }

            public int Count { get { return _count; } }

            /// <summary>
            /// For example, with _count 2 this is true at index -1 and 0 and false at 1; with
            /// _count 0 it is false at once.
            /// </summary>
            public bool HasNext { get { return _index + 1 < _count; } }

            /// <summary>
            /// Each call takes the entry's offset from the parent's Limit and moves Limit by the
            /// block length. Example: group header at 16, so Limit is 20; the first Next() gives
            /// offset 20 and Limit 197, and the second gives offset 197 and Limit 374.
            /// </summary>
            public ItemsGroup Next()
            {
                // Throws once all entries have been visited, and also on an empty group.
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
            /// Yields the group itself once per remaining entry, continuing from the current index,
            /// so a loop that already called Next() does not restart.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }
            public const long ContractIdNullValue = -9223372036854775808L;

            public const long ContractIdMinValue = -9223372036854775807L;

            public const long ContractIdMaxValue = 9223372036854775807L;

            /// <summary>
            /// Stored little-endian at entry byte 0, with long.MinValue as the null value.
            /// </summary>
            public long ContractId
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
            /// <summary>
            /// Code is a fixed 32-byte ASCII field; a byte of 0 marks null and printable characters
            /// run from 32 to 126.
            /// </summary>
            public const byte CodeNullValue = (byte)0;

            public const byte CodeMinValue = (byte)32;

            public const byte CodeMaxValue = (byte)126;

            public const int CodeLength = 32;
            public const string CodeCharacterEncoding = "US-ASCII";
            
            /// <summary>
            /// Reads a single byte at entry byte 8 + index; index must be 0 through 31.
            /// </summary>
            public byte GetCode(int index)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                return _buffer.CharGet(_offset + 8 + (index * 1));
            }
            
            public void SetCode(int index, byte value)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }
    
                _buffer.CharPut(_offset + 8 + (index * 1), value);
            }
            /// <summary>
            /// Always copies all 32 bytes, so dst must have 32 bytes free from dstOffset; for
            /// example, a 40-byte array accepts dstOffset 0 through 8.
            /// </summary>
            public int GetCode(byte[] dst, int dstOffset)
            {
                const int length = 32;
                if (dstOffset < 0 || dstOffset > (dst.Length - length))
                {
                    throw new IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }
                
                _buffer.GetBytes(_offset + 8, dst, dstOffset, length);
                return length;
            }
            
            /// <summary>
            /// Writes src.Length - srcOffset bytes from entry byte 8. The size check is on the
            /// whole array, so a 40-byte array is refused even with srcOffset 10.
            /// </summary>
            public void SetCode(byte[] src, int srcOffset = 0)
            {
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new IndexOutOfRangeException("Copy outside of range: " + srcOffset);
                }
                if (src.Length > 32)
                {
                    throw new ArgumentOutOfRangeException($"Array too large: {src.Length}");
                }
    
                // A 5-byte array with srcOffset 0 fills entry bytes 8–12 and leaves the other 27
                // Code bytes as they were in the buffer.
                _buffer.SetBytes(_offset + 8, src, srcOffset, (int)(src.Length - srcOffset));
            }
            public const byte ExchangeNullValue = (byte)0;

            public const byte ExchangeMinValue = (byte)32;

            public const byte ExchangeMaxValue = (byte)126;

            public const int ExchangeLength = 32;
            public const string ExchangeCharacterEncoding = "US-ASCII";
            
            /// <summary>
            /// Exchange has the same 32-byte ASCII layout and rules as Code, but starts at entry
            /// byte 40.
            /// </summary>
            public byte GetExchange(int index)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                return _buffer.CharGet(_offset + 40 + (index * 1));
            }
            
            public void SetExchange(int index, byte value)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }
    
                _buffer.CharPut(_offset + 40 + (index * 1), value);
            }
            public int GetExchange(byte[] dst, int dstOffset)
            {
                const int length = 32;
                if (dstOffset < 0 || dstOffset > (dst.Length - length))
                {
                    throw new IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }
                
                _buffer.GetBytes(_offset + 40, dst, dstOffset, length);
                return length;
            }
            
            public void SetExchange(byte[] src, int srcOffset = 0)
            {
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new IndexOutOfRangeException("Copy outside of range: " + srcOffset);
                }
                if (src.Length > 32)
                {
                    throw new ArgumentOutOfRangeException($"Array too large: {src.Length}");
                }
    
                _buffer.SetBytes(_offset + 40, src, srcOffset, (int)(src.Length - srcOffset));
            }
            public const byte NameNullValue = (byte)0;

            public const byte NameMinValue = (byte)32;

            public const byte NameMaxValue = (byte)126;

            public const int NameLength = 64;
            public const string NameCharacterEncoding = "US-ASCII";
            
            /// <summary>
            /// Name follows the same ASCII layout as Code but is 64 bytes long, starting at entry
            /// byte 72, so indexes run from 0 through 63.
            /// </summary>
            public byte GetName(int index)
            {
                if (index < 0 || index >= 64)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                return _buffer.CharGet(_offset + 72 + (index * 1));
            }
            
            public void SetName(int index, byte value)
            {
                if (index < 0 || index >= 64)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }
    
                _buffer.CharPut(_offset + 72 + (index * 1), value);
            }
            public int GetName(byte[] dst, int dstOffset)
            {
                const int length = 64;
                if (dstOffset < 0 || dstOffset > (dst.Length - length))
                {
                    throw new IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }
                
                _buffer.GetBytes(_offset + 72, dst, dstOffset, length);
                return length;
            }
            
            public void SetName(byte[] src, int srcOffset = 0)
            {
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new IndexOutOfRangeException("Copy outside of range: " + srcOffset);
                }
                if (src.Length > 64)
                {
                    throw new ArgumentOutOfRangeException($"Array too large: {src.Length}");
                }
    
                _buffer.SetBytes(_offset + 72, src, srcOffset, (int)(src.Length - srcOffset));
            }
        
            /// <summary>
            /// One signed byte at entry byte 136, cast to and from SbeInstrumentTypes without any
            /// range check.
            /// </summary>
            public SbeInstrumentTypes Type
            {
                get
                {
                    return (SbeInstrumentTypes)_buffer.Int8Get(_offset + 136);
                }
                set
                {
                    _buffer.Int8Put(_offset + 136, (sbyte)value);
                }
            }

            /// <summary>
            /// NaN marks a null TickSize; the minimum is the smallest positive double.
            /// </summary>
            public const double TickSizeNullValue = Double.NaN;

            public const double TickSizeMinValue = 4.9E-324d;

            public const double TickSizeMaxValue = 1.7976931348623157E308d;

            /// <summary>
            /// Little-endian double at entry byte 137, just past the one-byte Type.
            /// </summary>
            public double TickSize
            {
                get
                {
                    return _buffer.DoubleGetLittleEndian(_offset + 137);
                }
                set
                {
                    _buffer.DoublePutLittleEndian(_offset + 137, value);
                }
            }
            public const double TickCostNullValue = Double.NaN;

            public const double TickCostMinValue = 4.9E-324d;

            public const double TickCostMaxValue = 1.7976931348623157E308d;

            /// <summary>
            /// Little-endian double at entry byte 145.
            /// </summary>
            public double TickCost
            {
                get
                {
                    return _buffer.DoubleGetLittleEndian(_offset + 145);
                }
                set
                {
                    _buffer.DoublePutLittleEndian(_offset + 145, value);
                }
            }
            public const double MinLotNullValue = Double.NaN;

            public const double MinLotMinValue = 4.9E-324d;

            public const double MinLotMaxValue = 1.7976931348623157E308d;

            /// <summary>
            /// Little-endian double at entry byte 153.
            /// </summary>
            public double MinLot
            {
                get
                {
                    return _buffer.DoubleGetLittleEndian(_offset + 153);
                }
                set
                {
                    _buffer.DoublePutLittleEndian(_offset + 153, value);
                }
            }
            public const double LotSizeNullValue = Double.NaN;

            public const double LotSizeMinValue = 4.9E-324d;

            public const double LotSizeMaxValue = 1.7976931348623157E308d;

            /// <summary>
            /// Little-endian double at entry byte 161.
            /// </summary>
            public double LotSize
            {
                get
                {
                    return _buffer.DoubleGetLittleEndian(_offset + 161);
                }
                set
                {
                    _buffer.DoublePutLittleEndian(_offset + 161, value);
                }
            }
            /// <summary>
            /// ulong.MaxValue marks a null Expiration, so the largest real value is one less.
            /// </summary>
            public const ulong ExpirationNullValue = 18446744073709551615UL;

            public const ulong ExpirationMinValue = 0x0UL;

            public const ulong ExpirationMaxValue = 18446744073709551614UL;

            /// <summary>
            /// Unsigned little-endian 64-bit value in the last 8 bytes of the entry, 169–176, which
            /// ends the 177-byte block.
            /// </summary>
            public ulong Expiration
            {
                get
                {
                    return _buffer.Uint64GetLittleEndian(_offset + 169);
                }
                set
                {
                    _buffer.Uint64PutLittleEndian(_offset + 169, value);
                }
            }
        }
    }
}
