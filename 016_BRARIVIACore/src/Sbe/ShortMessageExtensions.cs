/*
 * Provides a one-byte SBE header that holds only a template id, and a wrapper that writes or reads
 * it. Encode wraps a new ShortMessageHeader at the given offset and stores the message's
 * TemplateId. Decode only wraps the header, so the caller reads TemplateId afterwards. HeaderSize
 * of 1 is what the message factories use as the body offset.
 */
namespace BRARIVIA.Core.Sbe
{
    public class ShortMessageHeader : ISbeMessageHeader
    {
        public const int Message_Size      = 1;

        private DirectBuffer buffer;
        private int offset;

        //
        // TemplateId
        //

        public const byte TemplateIdNullValue = (byte)255;
        public const byte TemplateIdMinValue = (byte)0;
        public const byte TemplateIdMaxValue = (byte)254;
        public int Size => ShortMessageHeader.Message_Size;

        public byte TemplateId
        {
            // Reads and writes go straight to the wrapped buffer at offset, so Wrap must be called
            // before either is used.
            get => buffer.Uint8Get(offset);
            set => buffer.Uint8Put(offset, value);
        }

        #region ISbeMessageHeader

        public void Wrap(DirectBuffer buffer, int offset)
        {
            this.offset = offset;
            this.buffer = buffer;
        }

        #endregion
    }

    public sealed class ShortSbeMessageWrapper : BaseSbeMessageWrapper
    {
        public override int HeaderSize => ShortMessageHeader.Message_Size;

        public override ISbeMessageHeader Encode(ISbeMessage msg, DirectBuffer directBuffer, int offset)
        {
            var header = new ShortMessageHeader();
            header.Wrap(directBuffer, offset);
            // The cast keeps only the low byte, so template ids must fit 0–254; 255 is reserved as
            // the null value.
            header.TemplateId = (byte)msg.TemplateId;
            return header;
        }

        public override ISbeMessageHeader Encode(ISbeMessage msg, int offset) =>
            Encode(msg, msg.DirectBuffer, offset);

        public override ISbeMessageHeader Decode(DirectBuffer directBuffer, int offset)
        {
            var header = new ShortMessageHeader();
            header.Wrap(directBuffer, offset);
            return header;
        }
    }
    
}
