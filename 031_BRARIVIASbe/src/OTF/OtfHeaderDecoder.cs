using BRARIVIA.Sbe.Base;
using BRARIVIA.Sbe.IR;

namespace BRARIVIA.Sbe.OTF
{
    /// <summary>
    /// Decoder for the Header structure
    /// </summary>
    public class OtfHeaderDecoder
    {
        private readonly int _encodedLength;
        private readonly int _blockLengthOffset;
        private readonly int _templateIdOffset;
        private readonly int _schemaIdOffset;
        private readonly int _versionOffset;
        private readonly PrimitiveType _blockLengthPrimitiveType;
        private readonly PrimitiveType _templateIdPrimitiveType;
        private readonly PrimitiveType _schemaIdPrimitiveType;
        private readonly PrimitiveType _versionPrimitiveType;
        private readonly ByteOrder _blockLengthByteOrder;
        private readonly ByteOrder _templateIdByteOrder;
        private readonly ByteOrder _schemaIdByteOrder;
        private readonly ByteOrder _versionByteOrder;

        /// <summary>
        /// Construct a decoder
        /// </summary>
        /// <param name="headerStructure"> as defined by the abstract encoder</param>
        public OtfHeaderDecoder(HeaderStructure headerStructure)
        {
            // The first token's size is taken as the whole header length. An empty token list
            // fails at this index.
            _encodedLength = headerStructure.Tokens[0].Size;

            foreach (Token token in headerStructure.Tokens)
            {
                // Names are matched exactly. A field with no matching token keeps offset 0 and the
                // default type and byte order. If a name repeats, the last token wins.
                switch (token.Name)
                {
                    case "blockLength":
                        _blockLengthOffset = token.Offset;
                        _blockLengthPrimitiveType = token.Encoding.PrimitiveType;
                        _blockLengthByteOrder = token.Encoding.ByteOrder;
                        break;

                    case "templateId":
                        _templateIdOffset = token.Offset;
                        _templateIdPrimitiveType = token.Encoding.PrimitiveType;
                        _templateIdByteOrder = token.Encoding.ByteOrder;
                        break;

                    case "schemaId":
                        _schemaIdOffset = token.Offset;
                        _schemaIdPrimitiveType = token.Encoding.PrimitiveType;
                        _schemaIdByteOrder = token.Encoding.ByteOrder;
                        break;

                    case "version":
                        _versionOffset = token.Offset;
                        _versionPrimitiveType = token.Encoding.PrimitiveType;
                        _versionByteOrder = token.Encoding.ByteOrder;
                        break;
                }
            }
        }

        /// <summary>
        /// The encoded length of the message header.
        /// </summary>
        /// <returns> encoded length of the message header. </returns>
        public int Size => _encodedLength;

        /// <summary>
        /// Read the field <code>templateId</code> value.
        /// <para>
        ///    TemplateId <br><br>
        /// </para>
        /// </summary>
        /// <returns> field value read from the buffer. </returns>
        public int GetTemplateId(DirectBuffer buffer, int bufferOffset)
        {
            // Offsets are relative to the header start. For example, a header at 100 with
            // templateId at offset 2 is read at 102.
            return Util.UnsignedInt(buffer, bufferOffset + _templateIdOffset, _templateIdPrimitiveType, _templateIdByteOrder);
        }

        /// <summary>
        /// Read the field <code>schemaId</code> value.
        /// <para>
        ///    SchemaId <br><br>
        /// </para>
        /// </summary>
        /// <returns> field value read from the buffer. </returns>
        public int GetSchemaId(DirectBuffer buffer, int bufferOffset)
        {
            return Util.UnsignedInt(buffer, bufferOffset + _schemaIdOffset, _schemaIdPrimitiveType, _schemaIdByteOrder);
        }

        /// <summary>
        /// Read the field <code>version</code> value.
        /// <para>
        ///    Schema version for new fields. <br><br>
        /// </para>
        /// </summary>
        /// <returns> field value read from the buffer. </returns>
        public virtual int GetSchemaVersion(DirectBuffer buffer, int bufferOffset)
        {
            return Util.UnsignedInt(buffer, bufferOffset + _versionOffset, _versionPrimitiveType, _versionByteOrder);
        }

        /// <summary>
        /// Read the field <code>blockLength</code> value.
        /// <para>
        ///    Only applicable at root level. <br><br>
        /// </para>
        /// </summary>
        /// <returns> field value read from the buffer. </returns>
        public virtual int GetBlockLength(DirectBuffer buffer, int bufferOffset)
        {
            // Gives the length of the root block that follows the header. It is passed as
            // actingBlockLength when wrapping a message for decoding.
            return Util.UnsignedInt(buffer, bufferOffset + _blockLengthOffset, _blockLengthPrimitiveType, _blockLengthByteOrder);
        }

    }
}
