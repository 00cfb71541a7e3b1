/*
 * Callbacks for walking a decoded message token by token. Begin and end calls bracket messages,
 * composites and groups. Encoding, enum, bit-set and var-data calls receive the buffer and the
 * offset where the value sits. Enum and bit-set calls also receive the token range from fromIndex
 * to toIndex that lists the type's values, and group calls carry the index of the current entry
 * and the entry count.
 */
using System.Collections.Generic;
using BRARIVIA.Sbe.Base;
using BRARIVIA.Sbe.IR;

namespace BRARIVIA.Sbe.OTF
{
	public interface ITokenListener
	{
		void OnBeginMessage(Token token);
		void OnEndMessage(Token token);
		void OnEncoding(Token fieldToken, DirectBuffer buffer, int bufferIndex, Token typeToken, int actingVersion);
		void OnEnum(Token fieldToken, DirectBuffer buffer, int bufferIndex, IList<Token> tokens, int fromIndex, int toIndex, int actingVersion);
		void OnBitSet(Token fieldToken, DirectBuffer buffer, int bufferIndex, IList<Token> tokens, int fromIndex, int toIndex, int actingVersion);
		void OnBeginComposite(Token fieldToken, IList<Token> tokens, int fromIndex, int toIndex);
		void OnEndComposite(Token fieldToken, IList<Token> tokens, int fromIndex, int toIndex);
		void OnBeginGroup(Token token, int groupIndex, int numInGroup);
		void OnEndGroup(Token token, int groupIndex, int numInGroup);
		void OnVarData(Token fieldToken, DirectBuffer buffer, int bufferIndex, int length, Token typeToken);
	}
}
