/*
 * Gives access to a 180-byte logout body holding one fixed-length text field at offset 0. It is a
 * view over a DirectBuffer positioned by WrapForEncode, WrapForDecode or the sized constructor.
 * The text can be read or written one byte at a time with a checked index, or copied as a whole
 * block to and from byte arrays. Every wrap sets Limit to the offset plus the block length, and
 * the setter checks that limit against the buffer.
 */
using System;
using System.Text;
using Adaptive.SimpleBinaryEncoding;

namespace BRARIVIA.Core.Sbe.Messages
{
    public sealed class LogoutMessage : ISbeMessage
    {
        /// <summary>
        /// The block consists of exactly the 180-byte text field.
        /// </summary>
        public const ushort Block_Length = (ushort)180;
        public const ushort Template_Id = (ushort)2;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)5;
        public const string Semantic_Type = "";

        private readonly LogoutMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public LogoutMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// With headerSize 8 the buffer is 188 bytes and the text occupies bytes 8 to 187.
        /// </summary>
        public LogoutMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + BlockLength), headerSize);
        }

        public ushort BlockLength => Block_Length;
        public ushort TemplateId => Template_Id;
        public ushort SchemaId => Schema_Id;
        public ushort SchemaVersion => Schema_Version;
        public string SemanticType => Semantic_Type;
        public DirectBuffer DirectBuffer => _buffer;
        public int Offset => _offset;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// A declared block length longer than 180 moves Limit and Size, while the text is still
        /// read from the first 180 bytes after the offset.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size => _limit - _offset;

        public int Limit
        {
            get => _limit;
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        
        /// <summary>
        /// 0 is the null byte, and 32 to 126 bound the printable US-ASCII range.
        /// </summary>
        public const byte TextNullValue = (byte)0;
        public const byte TextMinValue = (byte)32;
        public const byte TextMaxValue = (byte)126;
        public const int TextLength = 180;
        public const string TextCharacterEncoding = "US-ASCII";

        /// <summary>
        /// Index 0 to 179 maps to byte _offset + index; any other index throws before the buffer is
        /// read.
        /// </summary>
        public byte GetText(int index)
        {
            if (index < 0 || index >= TextLength)
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);

            return _buffer.CharGet(_offset + 0 + (index * 1));
        }

        public void SetText(int index, byte value)
        {
            if (index < 0 || index >= TextLength)
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);

            _buffer.CharPut(_offset + 0 + (index * 1), value);
        }

        /// <summary>
        /// Copies all 180 bytes, so dst needs 180 free bytes from dstOffset; a dst of exactly 180
        /// bytes accepts only offset 0. Returns the count copied.
        /// </summary>
        public int GetText(byte[] dst, int dstOffset)
        {
            if (dstOffset < 0 || dstOffset > (dst.Length - TextLength))
                throw new System.IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);

            _buffer.GetBytes(_offset + 0, dst, dstOffset, TextLength);
            return TextLength;
        }

        /// <summary>
        /// Writes src.Length - srcOffset bytes to the start of the field and rejects arrays longer
        /// than 180. Bytes after the copied count are not written, so shorter text leaves the rest
        /// of the field as it was.
        /// </summary>
        public void SetText(byte[] src, int srcOffset = 0)
        {
            if (srcOffset < 0 || srcOffset > src.Length)
                throw new System.IndexOutOfRangeException("Copy will go out of range: offset=" + srcOffset);

            if (src.Length > TextLength)
            {
                throw new System.ArgumentOutOfRangeException("Copy will go out of range: " + src.Length);
            }

            _buffer.SetBytes(_offset + 0, src, srcOffset, src.Length - srcOffset);
        }
    }
}
