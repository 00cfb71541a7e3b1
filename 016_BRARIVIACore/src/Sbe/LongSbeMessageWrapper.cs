/*
 * Writes message metadata into a header wrapped over a DirectBuffer at a given offset, or wraps an
 * existing one for reading, and reports a header size of 5.
 */
using System;
using BRARIVIA.Attributes;

namespace BRARIVIA.Core.Sbe
{															  
	public sealed class LongSbeMessageWrapper : BaseSbeMessageWrapper
	{
		public override int HeaderSize => 5;

		public override ISbeMessageHeader Encode(ISbeMessage msg, DirectBuffer directBuffer, int offset)
		{
			var header = new LongMessageHeader();
			// The header goes at the given offset of the buffer, as in Decode.
			header.Wrap(directBuffer, offset);
			header.BlockLength = msg.BlockLength;
			// These byte casts keep only the low eight bits in an unchecked context, so a
			// TemplateId of 300 is stored as 44.
			header.TemplateId = (byte) msg.TemplateId;
			header.SchemaId = (byte) msg.SchemaId;
			header.Version = (byte) msg.SchemaVersion;

			return header;
		}

		/// <summary>
		/// Writes the header into the message's own buffer.
		/// </summary>
		public override ISbeMessageHeader Encode(ISbeMessage msg, int offset) => Encode(msg, msg.DirectBuffer, offset);

		public override ISbeMessageHeader Decode(DirectBuffer directBuffer, int offset)
		{
			var header = new LongMessageHeader();
			// Nothing is read or checked here.
			header.Wrap(directBuffer, offset);
			return header;
		}
	}
}
