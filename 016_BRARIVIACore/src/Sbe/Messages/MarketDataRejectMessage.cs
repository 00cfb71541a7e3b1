/*
 * Reads and writes a fixed-size reject record directly in a shared DirectBuffer without copying it
 * into objects. The record is a 189-byte block: a little-endian 64-bit request id at byte 0, a
 * one-byte reason at byte 8, and a 180-byte ASCII text area at byte 9. Before any field is used,
 * the caller must call WrapForEncode or WrapForDecode. Those calls fix the base offset and set
 * Limit, and every accessor then reads or writes at that base plus a fixed position. The
 * headerSize constructor allocates its own buffer and leaves the first headerSize bytes free for a
 * message header.
 */
using System;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Sbe.Messages
{
#pragma warning disable 1591 // suppress missing XML documentation warnings


    public sealed class MarketDataRejectMessage : ISbeMessage
    {
        /// <summary>
        /// 189 is the sum of the field widths: 8 (request id) + 1 (reason) + 180 (text).
        /// </summary>
        public const System.UInt16 Block_Length = (System.UInt16)189;
        public const System.UInt16 Template_Id = (System.UInt16)22;
        public const System.UInt16 Schema_Id = (System.UInt16)1;
        public const System.UInt16 Schema_Version = (System.UInt16)5;
        public const string Semantic_Type = "";

        private readonly MarketDataRejectMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private System.Int32 _offset;
        private System.Int32 _limit;
        private System.Int32 _actingBlockLength;
        private System.Int32 _actingVersion;

        public MarketDataRejectMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// For example, headerSize 8 allocates a 197-byte buffer and places the block at offset 8,
        /// so bytes 0 to 7 stay free for the header.
        /// </summary>
        public MarketDataRejectMessage(System.Int32 headerSize) : this()
        {
            WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize+Block_Length), headerSize);
        }

        public System.UInt16 BlockLength => Block_Length;

        public System.UInt16 TemplateId => Template_Id;

        public System.UInt16 SchemaId => Schema_Id;

        public System.UInt16 SchemaVersion => Schema_Version;

        public string SemanticType => Semantic_Type;

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer => _buffer;

        public System.Int32 Offset => _offset;

        /// <summary>
        /// Encoding always uses this class's own block length and schema version, so Limit ends
        /// exactly 189 bytes past offset.
        /// </summary>
        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, System.Int32 offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = Block_Length;
            _actingVersion = Schema_Version;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// The block length comes from the incoming header rather than Block_Length, so Limit lands
        /// where the sender's block actually ends.
        /// </summary>
        public void WrapForDecode(BRARIVIA.Core.Sbe.DirectBuffer buffer, System.Int32 offset, System.Int32 actingBlockLength, System.Int32 actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Size is the distance from the block start to the current Limit, which is 189 after an
        /// encode wrap.
        /// </summary>
        public System.Int32 Size => _limit - _offset;

        public System.Int32 Limit
        {
            get
            {
                return _limit;
            }
            set
            {
                // The buffer validates the new limit before it is stored.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        
        /// <summary>
        /// The most negative long is kept as the null marker, so the usable range starts one above
        /// it.
        /// </summary>
        public const System.Int64 RequestIdNullValue = -9223372036854775808L;
        public const System.Int64 RequestIdMinValue = -9223372036854775807L;
        public const System.Int64 RequestIdMaxValue = 9223372036854775807L;

        public System.Int64 RequestId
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
        /// The raw byte is cast straight to the enum, so a byte that matches no named member still
        /// comes back as a number.
        /// </summary>
        public SbeMarketDataRejectReasons Reason
        {
            get
            {
                return (SbeMarketDataRejectReasons)_buffer.Uint8Get(_offset + 8);
            }
            set
            {
                _buffer.Uint8Put(_offset + 8, (System.Byte)value);
            }
        }

        /// <summary>
        /// Text bytes are meant to be printable ASCII (32 to 126), and 0 marks an unused position.
        /// </summary>
        public const System.Byte TextNullValue = (System.Byte)0L;
        public const System.Byte TextMinValue = (System.Byte)32L;
        public const System.Byte TextMaxValue = (System.Byte)126L;

        public const System.Int32 TextLength = 180;

        public const string TextCharacterEncoding = "US-ASCII";

        /// <summary>
        /// Each character takes one byte, so index 5 reads the byte at _offset + 14.
        /// </summary>
        public System.Byte GetText(System.Int32 index)
        {
            if (index < 0 || index >= TextLength)
            {
                throw new System.IndexOutOfRangeException("Index out of range: " + index);
            }

            return (System.Byte)_buffer.CharGet(_offset + 9 + (index * 1));
        }

        public void SetText(System.Int32 index, System.Byte value)
        {
            if (index < 0 || index >= TextLength)
            {
                throw new System.IndexOutOfRangeException("Index out of range: " + index);
            }

            _buffer.CharPut(_offset + 9 + (index * 1), value);
        }

        
        /// <summary>
        /// The destination must have room for all 180 bytes after dstOffset. With a 200-byte array,
        /// dstOffset may be 0 to 20. The whole field is always copied and 180 is returned.
        /// </summary>
        public System.Int32 GetText(System.Byte[] dst, System.Int32 dstOffset)
        {
            if (dstOffset < 0 || dstOffset > (dst.Length - TextLength))
            {
                throw new System.IndexOutOfRangeException("Copy will go out of range: offset=" + dstOffset);
            }

            _buffer.GetBytes(_offset + 9, dst, dstOffset, TextLength);

            return TextLength;
        }

        /// <summary>
        /// This copies src.Length - srcOffset bytes into the start of the text area. Positions
        /// after that keep their previous contents. For example, a 10-byte src with srcOffset 2
        /// fills text positions 0 to 7.
        /// </summary>
        public void SetText(System.Byte[] src, System.Int32 srcOffset = 0)
        {
            if (srcOffset < 0 || srcOffset > src.Length)
            {
                throw new System.IndexOutOfRangeException("Copy will go out of range: offset=" + srcOffset);
            }
            
            if (src.Length > TextLength)
            {
                throw new System.ArgumentOutOfRangeException($"Length is too long for copy: {src.Length}");
            }

            _buffer.SetBytes(_offset + 9, src, srcOffset, src.Length - srcOffset);
        }



    }
}
