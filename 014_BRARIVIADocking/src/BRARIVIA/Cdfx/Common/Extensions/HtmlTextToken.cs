namespace BRARIVIA.Cdfx.Common.Extensions
{
    /// <summary>
    /// Kinds of token that <see cref="HtmlTextTokenizer"/> reads.
    /// </summary>
    internal enum HtmlTextToken
    {
        TokEOF,
        /// <summary>'&lt;' before a tag name.</summary>
        TokStartTag,
        /// <summary>'&lt;/' before a close tag's name.</summary>
        TokEndStartTag,
        /// <summary>'/&gt;' ending a tag that closes itself.</summary>
        TokEndTag,
        /// <summary>'&gt;' ending a tag.</summary>
        TokTagClose,
        TokIdent,
        TokEqual,
        TokString,
        TokText,
        TokComment,
    }
}
