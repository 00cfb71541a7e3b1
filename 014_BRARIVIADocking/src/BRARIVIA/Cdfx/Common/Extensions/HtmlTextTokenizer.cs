/*
 * Splits an HTML string into tokens with two readers that share one forward-moving position: Next
 * reads content between tags, and MoveNext reads what lies inside a tag. After Next returns
 * TokStartTag or TokEndStartTag, the position sits on the tag's name, so the caller switches to
 * MoveNext until TokTagClose or TokEndTag, then returns to Next. TokenType and TokenText hold only
 * the latest token. Entities are decoded in text, names and quoted values, but not in comments.
 */
using System.Net;

namespace BRARIVIA.Cdfx.Common.Extensions
{
    /// <summary>
    /// Reads HTML text token by token for <see cref="HtmlTextParser"/>: <see cref="Next"/> reads
    /// content (text, comments, the start of a tag), <see cref="MoveNext"/> reads inside a tag (names,
    /// '=', quoted values, its end).
    /// </summary>
    internal sealed class HtmlTextTokenizer
    {
        private readonly string text;
        private int position;

        public HtmlTextTokenizer(string text)
        {
            // A null text is read as empty, so the first Next gives TokEOF.
            this.text = text ?? string.Empty;
        }

        public HtmlTextToken TokenType { get; private set; }

        /// <summary>
        /// The token's text: a name, a value without its quotes, the text or the comment; entities
        /// are decoded.
        /// </summary>
        public string TokenText { get; private set; }

        /// <summary>
        /// Reads the next content token.
        /// </summary>
        public void Next()
        {
            // Tokens that carry no text, such as tag starts and EOF, must not keep the previous
            // token's text.
            TokenText = string.Empty;
            if (this.position >= this.text.Length)
            {
                TokenType = HtmlTextToken.TokEOF;
                return;
            }

            if (IsAt("<!--"))
            {
                // The search starts after "<!--". An unclosed comment runs to the end of the text.
                // For "<!--x-->y", the comment is "x" and the position moves to 8, onto "y".
                var end = this.text.IndexOf("-->", this.position + 4, System.StringComparison.Ordinal);
                var stop = end < 0 ? this.text.Length : end;
                SetToken(HtmlTextToken.TokComment, this.text.Substring(this.position + 4, stop - this.position - 4));
                this.position = end < 0 ? stop : end + 3;
                return;
            }

            if (IsAt("<!") || IsAt("<?"))
            {
                // Declarations and processing instructions are kept as comments.
                var end = this.text.IndexOf('>', this.position);
                var stop = end < 0 ? this.text.Length : end;
                // Everything after "<!" or "<?" up to '>' is kept, so "<!DOCTYPE html>" becomes
                // the comment "DOCTYPE html".
                SetToken(HtmlTextToken.TokComment, this.text.Substring(this.position + 2, stop - this.position - 2));
                this.position = end < 0 ? stop : end + 1;
                return;
            }

            // The "</" must be followed by a letter. Otherwise, as in "</3", it falls through and
            // is read as text.
            if (IsAt("</") && this.position + 2 < this.text.Length && char.IsLetter(this.text[this.position + 2]))
            {
                // The position is left on the name, which MoveNext then reads as TokIdent.
                this.position += 2;
                TokenType = HtmlTextToken.TokEndStartTag;
                return;
            }

            if (IsTagStart(this.position))
            {
                this.position++;
                TokenType = HtmlTextToken.TokStartTag;
                return;
            }

            var start = this.position;
            // The first character is always consumed, so a '<' that starts no tag cannot stall the
            // loop.
            this.position++;
            // For "a<b>", this yields the text "a" and stops on the tag start.
            while (this.position < this.text.Length && !IsTagStart(this.position) && !IsAt("</") && !IsAt("<!") && !IsAt("<?"))
                this.position++;
            SetToken(HtmlTextToken.TokText, WebUtility.HtmlDecode(this.text.Substring(start, this.position - start)));
        }

        /// <summary>
        /// Reads the next token inside a tag.
        /// </summary>
        public void MoveNext()
        {
            TokenText = string.Empty;
            // Whitespace between a tag's name, its attributes and '=' is skipped here.
            while (this.position < this.text.Length && char.IsWhiteSpace(this.text[this.position]))
                this.position++;

            if (this.position >= this.text.Length)
            {
                TokenType = HtmlTextToken.TokEOF;
                return;
            }

            var c = this.text[this.position];
            if (c == '>')
            {
                this.position++;
                TokenType = HtmlTextToken.TokTagClose;
            }
            else if (IsAt("/>"))
            {
                this.position += 2;
                TokenType = HtmlTextToken.TokEndTag;
            }
            else if (c == '=')
            {
                this.position++;
                SetToken(HtmlTextToken.TokEqual, "=");
            }
            else if (c == '"' || c == '\'')
            {
                // The value ends at the same kind of quote, so 'a"b' keeps its double quote. An
                // unclosed value runs to the end of the text.
                var end = this.text.IndexOf(c, this.position + 1);
                var stop = end < 0 ? this.text.Length : end;
                SetToken(HtmlTextToken.TokString, WebUtility.HtmlDecode(this.text.Substring(this.position + 1, stop - this.position - 1)));
                this.position = end < 0 ? stop : end + 1;
            }
            else
            {
                var start = this.position;
                // For "<br/>", the name "br" stops before "/>", so the next call gives TokEndTag.
                while (this.position < this.text.Length && !char.IsWhiteSpace(this.text[this.position])
                       && this.text[this.position] != '=' && this.text[this.position] != '>' && !IsAt("/>"))
                    this.position++;
                SetToken(HtmlTextToken.TokIdent, WebUtility.HtmlDecode(this.text.Substring(start, this.position - start)));
            }
        }

        /// <summary>
        /// Reads the token after an attribute's name.
        /// </summary>
        public void Advance() => MoveNext();

        /// <summary>
        /// Steps over the '=' after an attribute's name onto its value.
        /// </summary>
        public void Skip()
        {
            // An attribute with no '=' has no value, so the current token is left as it is.
            if (TokenType == HtmlTextToken.TokEqual)
                MoveNext();
        }

        private void SetToken(HtmlTextToken type, string value)
        {
            TokenType = type;
            TokenText = value;
        }

        private bool IsAt(string value) => string.CompareOrdinal(this.text, this.position, value, 0, value.Length) == 0;

        /// <summary>
        /// A '&lt;' must be followed by a letter to start a tag, so "a &lt; b" stays text.
        /// </summary>
        private bool IsTagStart(int index)
            => this.text[index] == '<' && index + 1 < this.text.Length && char.IsLetter(this.text[index + 1]);
    }
}
