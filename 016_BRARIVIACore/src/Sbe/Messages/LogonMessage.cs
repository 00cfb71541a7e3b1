/*
 * Gives fixed-offset access to a 361-byte logon body: a 180-byte login at offset 0, a 180-byte
 * password at offset 180 and a one-byte heartbeat timeout at offset 360. It wraps a DirectBuffer
 * at an offset through WrapForEncode, WrapForDecode or the sized constructor, and every accessor
 * addresses bytes relative to that offset. The text fields can be handled one byte at a time, with
 * the index checked against the 180-byte length, or copied as a whole to and from byte arrays.
 */
using System;
using System.Text;
using Adaptive.SimpleBinaryEncoding;

namespace BRARIVIA.Core.Sbe.Messages
{
    public sealed class LogonMessage : ISbeMessage
    {
        /// <summary>
        /// 361 is 180 + 180 + 1, the sum of the three field sizes, so after an encode wrap Limit
        /// ends right after the timeout byte.
        /// </summary>
        public const ushort Block_Length = (ushort)361;
        public const ushort Template_Id = (ushort)1;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)5;
        public const string Semantic_Type = "";

        private readonly LogonMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public LogonMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// With headerSize 8 the buffer is 369 bytes, the body starts at byte 8 and Limit is 369.
        /// </summary>
        public LogonMessage(int headerSize) : this()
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
        /// Limit and Size follow the caller's block length, while the fields stay at their fixed
        /// offsets from the wrapped offset.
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
        
        public const byte LoginNullValue = (byte)0;
        public const byte LoginMinValue = (byte)32;
        public const byte LoginMaxValue = (byte)126;
        public const int LoginLength = 180;
        public const string LoginCharacterEncoding = "US-ASCII";

        /// <summary>
        /// Index 0 to 179 maps to byte _offset + index; any other index throws before the buffer is
        /// read.
        /// </summary>
        public byte GetLogin(int index)
        {
            if (index < 0 || index >= LoginLength)
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);

            return _buffer.CharGet(_offset + 0 + (index * 1));
        }

        public void SetLogin(int index, byte value)
        {
            if (index < 0 || index >= LoginLength)
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);

            _buffer.CharPut(_offset + 0 + (index * 1), value);
        }

        /// <summary>
        /// Copies all 180 bytes whatever text they hold, so dstOffset must leave that much room; a
        /// 200-byte dst accepts offsets 0 to 20. The return value is the number of bytes copied.
        /// </summary>
        public int GetLogin(byte[] dst, int dstOffset)
        {
            if (dstOffset < 0 || dstOffset > (dst.Length - LoginLength))
                throw new System.IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);

            _buffer.GetBytes(_offset + 0, dst, dstOffset, LoginLength);
            return LoginLength;
        }

        /// <summary>
        /// Writes src.Length - srcOffset bytes to the start of the field and rejects arrays longer
        /// than 180. Field bytes past the copied count are not written, so a 5-byte src at offset 0
        /// fills bytes 0 to 4 only.
        /// </summary>
        public void SetLogin(byte[] src, int srcOffset = 0)
        {
            if (srcOffset < 0 || srcOffset > src.Length)
                throw new System.IndexOutOfRangeException("Copy will go out of range: offset=" + srcOffset);

            if (src.Length > LoginLength)
            {
                throw new System.ArgumentOutOfRangeException("Copy will go out of range: " + src.Length);
            }

            _buffer.SetBytes(_offset + 0, src, srcOffset, src.Length - srcOffset);
        }

        /// <summary>
        /// 0 is the null byte, and 32 to 126 bound the printable US-ASCII range.
        /// </summary>
        public const byte PasswordNullValue = (byte)0;
        public const byte PasswordMinValue = (byte)32;
        public const byte PasswordMaxValue = (byte)126;
        public const int PasswordLength = 180;
        public const string PasswordCharacterEncoding = "US-ASCII";

        /// <summary>
        /// Same scheme as the login accessors shifted by 180 bytes, so index 0 is byte _offset +
        /// 180 and index 179 is byte _offset + 359.
        /// </summary>
        public byte GetPassword(int index)
        {
            if (index < 0 || index >= PasswordLength)
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);

            return _buffer.CharGet(_offset + 180 + (index * 1));
        }

        public void SetPassword(int index, byte value)
        {
            if (index < 0 || index >= PasswordLength)
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);

            _buffer.CharPut(_offset + 180 + (index * 1), value);
        }

        /// <summary>
        /// Reads bytes _offset + 180 through _offset + 359 into dst.
        /// </summary>
        public int GetPassword(byte[] dst, int dstOffset)
        {
            if (dstOffset < 0 || dstOffset > (dst.Length - PasswordLength))
                throw new System.IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);

            _buffer.GetBytes(_offset + 180, dst, dstOffset, PasswordLength);
            return PasswordLength;
        }

        /// <summary>
        /// Copying starts at the password field, so even a full 180-byte src stays inside the
        /// password and never reaches the timeout byte at 360.
        /// </summary>
        public void SetPassword(byte[] src, int srcOffset = 0)
        {
            if (srcOffset < 0 || srcOffset > src.Length)
                throw new System.IndexOutOfRangeException("Copy will go out of range: offset=" + srcOffset);

            if (src.Length > PasswordLength)
            {
                throw new System.ArgumentOutOfRangeException("Copy will go out of range: " + src.Length);
            }

            _buffer.SetBytes(_offset + 180, src, srcOffset, src.Length - srcOffset);
        }
        
        /// <summary>
        /// 255 marks an absent timeout, which leaves 0 to 254 as valid values.
        /// </summary>
        public const byte HeartbeatTimeoutNullValue = (byte)255;
        public const byte HeartbeatTimeoutMinValue = (byte)0;
        public const byte HeartbeatTimeoutMaxValue = (byte)254;

        public byte HeartbeatTimeout
        {
            // The single unsigned byte at offset 360 is the last byte of the block.
            get => _buffer.Uint8Get(_offset + 360);
            set => _buffer.Uint8Put(_offset + 360, value);
        }
    }
}
