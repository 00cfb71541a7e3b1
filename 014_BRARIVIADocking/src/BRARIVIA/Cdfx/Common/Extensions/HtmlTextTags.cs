using System;
using System.Collections.Generic;

namespace BRARIVIA.Cdfx.Common.Extensions
{
    /// <summary>
    /// How <see cref="HtmlTextParser"/> treats each HTML tag; a tag of none of these kinds is left
    /// out and its content kept.
    /// </summary>
    internal static class HtmlTextTags
    {
        private static readonly HashSet<string> EmptyTags = new(StringComparer.OrdinalIgnoreCase)
        {
            "br", "hr", "img", "input", "meta", "link", "area", "base", "basefont", "col", "param", "frame", "embed", "wbr",
        };

        private static readonly HashSet<string> PendingTags = new(StringComparer.OrdinalIgnoreCase)
        {
            "a", "b", "i", "u", "s", "strike", "em", "strong", "font", "span", "small", "big", "sub", "sup", "code", "tt", "kbd", "var", "cite",
        };

        private static readonly HashSet<string> ClosedTags = new(StringComparer.OrdinalIgnoreCase)
        {
            "html", "head", "title", "style", "script", "body", "div", "p", "pre", "blockquote", "center", "h1", "h2", "h3", "h4", "h5", "h6",
            "table", "thead", "tbody", "tfoot", "tr", "td", "th", "caption", "ul", "ol", "li", "dl", "dt", "dd", "form", "select", "option", "textarea",
        };

        /// <summary>
        /// Tags that end the open one of the same group: a new item ends the previous item.
        /// </summary>
        private static readonly Dictionary<string, string> BuddyGroups = new(StringComparer.OrdinalIgnoreCase)
        {
            ["li"] = "li", ["p"] = "p", ["option"] = "option", ["tr"] = "tr", ["td"] = "cell", ["th"] = "cell", ["dt"] = "def", ["dd"] = "def",
        };

        /// <summary>Tags that have no content and no close tag.</summary>
        public static bool IsEmptyTag(string tagName) => EmptyTags.Contains(tagName);

        /// <summary>Inline formatting tags, opened only when content arrives.</summary>
        public static bool IsPendingTag(string tagName) => PendingTags.Contains(tagName);

        /// <summary>Block tags, which end any inline formatting open around them.</summary>
        public static bool IsClosedTag(string tagName) => ClosedTags.Contains(tagName);

        public static bool IsBuddyTag(string tagName) => BuddyGroups.ContainsKey(tagName);

        /// <summary>
        /// Whether <paramref name="tagName"/> ends the open <paramref name="openTagName"/>.
        /// </summary>
        public static bool IsBuddyTag(string openTagName, string tagName)
            => BuddyGroups.TryGetValue(openTagName, out var open) && BuddyGroups.TryGetValue(tagName, out var group) && open == group;
    }
}
