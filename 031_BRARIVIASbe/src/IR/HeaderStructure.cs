using System.Collections.Generic;

namespace BRARIVIA.Sbe.IR
{
	/// <summary>
	/// The tokens of the message header: the first spans the whole header, the others are its fields
	/// (blockLength, templateId, schemaId, version).
	/// </summary>
	public sealed class HeaderStructure
	{
		public HeaderStructure(IList<Token> tokens)
		{
			Tokens = tokens;
		}

		public IList<Token> Tokens { get; }
	}
}
