/*
 * Turns loosely nested HTML text into an XmlElement tree under a synthetic Html root, and also
 * reads or writes the offset header used for HTML on the clipboard. Parse pulls tokens from
 * HtmlTextTokenizer and hands each start tag, close tag, text run and comment to a Process method.
 * These methods share nodeStack, whose top receives new children, and pendingStack, which holds
 * elements not yet attached. HtmlTextTags classifies each tag name, and that class picks the path
 * the element takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace BRARIVIA.Cdfx.Common.Extensions
{

    /// This class converts HTML into XML by planting closing tags as necessary. 
    internal sealed class HtmlTextParser
    {
        private readonly HtmlTextTokenizer tok;
        private readonly XmlDocument xdoc;
        /// <summary>
        /// Open elements from the root down. The root stays at the bottom because close-tag
        /// handling never pops the last entry.
        /// </summary>
        private readonly Stack<XmlElement> nodeStack;
        /// <summary>
        /// Elements waiting to be reopened at the next text or comment: new pending tags and clones
        /// of pending tags cut off by a closed tag or a close tag.
        /// </summary>
        private readonly Stack<XmlElement> pendingStack;

        private HtmlTextParser(string text)
        {
            this.xdoc = new XmlDocument();
            this.nodeStack = new Stack<XmlElement>();
            this.pendingStack = new Stack<XmlElement>();

            this.tok = new HtmlTextTokenizer(text);
            this.tok.Next();
        }

        /// Converts the given HTML into planted XML. 
        /// The HTML to convert. 
        /// A tree of XML elements. 
        internal static XmlElement Parse(string text)
        {
            XmlElement result = null;
            HtmlTextParser pp = new HtmlTextParser(text);

            result = pp.Parse();

            return result;
        }

        /// <summary>
        /// Reads two ten-character decimal offsets placed 10 and 8 characters after their markers
        /// and returns the text between them as absolute indexes into text. A missing marker or an
        /// out-of-range start gives an empty string, the end is clamped to text.Length, and
        /// non-digit characters make int.Parse throw.
        /// </summary>
        internal static string ExtractClipboardHtml(string text)
        {
            int start = text.IndexOf("", StringComparison.Ordinal);
            if (start < 0)
            {
                return "";
            }
            start = int.Parse(text.Substring(start + 10, 10));
            if (start < 0 || start > text.Length)
            {
                return "";
            }
            int end = text.IndexOf("", StringComparison.Ordinal);
            if (end < 0)
            {
                return "";
            }
            end = int.Parse(text.Substring(end + 8, 10));
            if (end > text.Length)
            {
                end = text.Length;
            }
            return text.Substring(start, end - start);
        }

        internal static string WrapClipboardHtml(string html)
        {
            int fragmentStart, fragmentEnd;
            StringBuilder builder = new StringBuilder();
            // Header offsets count the header itself, so the text written by AppendFormat must be
            // exactly this many characters long for them to point into html correctly.
            int headerLength = 157;
            int htmlEnd = headerLength + html.Length;
            fragmentStart = html.IndexOf("", 0, StringComparison.Ordinal);
            if (fragmentStart >= 0)
            {
                // Example: with the marker at index 30 in html, the fragment starts at 157 + 30 +
                // 20 = 207. Without a marker it starts where html starts, and a missing end marker
                // makes it run to htmlEnd.
                fragmentStart = headerLength + fragmentStart + 20;
            }
            else
            {
                fragmentStart = headerLength;
            }
            fragmentEnd = html.IndexOf("", 0, StringComparison.Ordinal);
            if (fragmentEnd >= 0)
            {
                fragmentEnd = headerLength + fragmentEnd;
            }
            else
            {
                fragmentEnd = htmlEnd;
            }
            builder.AppendFormat("", headerLength, htmlEnd, fragmentStart, fragmentEnd, fragmentStart, fragmentEnd);
            builder.Append(html);
            return builder.ToString();
        }

        private void Assert(bool condition, string message)
        {
            if (!condition)
            {
                throw new Exception("" + message);
            }
        }

        private XmlElement Parse()
        {
            XmlElement result = xdoc.CreateElement("Html", "");

            this.ProcessNewNode(result); // will never pend 

            while (tok.TokenType != HtmlTextToken.TokEOF)
            {
                if (tok.TokenType == HtmlTextToken.TokStartTag)
                {
                    tok.MoveNext();
                    if (tok.TokenType == HtmlTextToken.TokIdent)
                    {
                        string tagName = tok.TokenText.ToLower();
                        tok.MoveNext();

                        XmlElement elem = xdoc.CreateElement(tagName, "");
                        this.ProcessAttributes(elem);
                        // A tag that fits none of the categories below is not added to the tree,
                        // and text after it goes to the current parent.
                        if (tok.TokenType == HtmlTextToken.TokEndTag || HtmlTextTags.IsEmptyTag(tagName))
                        {
                            // in these cases, there will be no close tag to balance
                            this.ProcessEmptyNode(elem);
                        }
                        else if (HtmlTextTags.IsPendingTag(tagName))
                        {
                            this.ProcessPendingNode(elem);
                        }
                        else if (HtmlTextTags.IsClosedTag(tagName) || HtmlTextTags.IsBuddyTag(tagName))
                        {
                            this.ProcessNewNode(elem);
                        }
                    }
                }
                else if (tok.TokenType == HtmlTextToken.TokEndStartTag)
                {
                    tok.MoveNext();
                    if (tok.TokenType == HtmlTextToken.TokIdent)
                    {
                        string tagName = tok.TokenText.ToLower();
                        tok.MoveNext();

                        this.ProcessCloseTag(tagName);
                    }
                }
                else if (tok.TokenType == HtmlTextToken.TokText)
                {
                    this.ProcessTextNode(tok.TokenText);
                }
                else if (tok.TokenType == HtmlTextToken.TokComment)
                {
                    this.ProcessComment(tok.TokenText);
                }
                tok.Next(); // throw away '>'
            }

            // When the input supplies its own single html element, that element is returned
            // instead of the synthetic root, so the result is not wrapped twice.
            if (result.FirstChild is XmlElement && result.FirstChild == result.LastChild && result.FirstChild.LocalName.ToLower() == "html")
            {
                result = (XmlElement)result.FirstChild;
            }

            return result;
        }

        /// <summary>
        /// Copies only the name and attributes, not children, so a pending element cut off by a
        /// closed tag can be reopened empty inside the new parent.
        /// </summary>
        private XmlElement ClonedNode(XmlElement elem)
        {
            XmlElement result = xdoc.CreateElement(elem.LocalName, "");
            for (int i = 0; i < elem.Attributes.Count; i++)
            {
                XmlAttribute attr = elem.Attributes[i];
                result.SetAttribute(attr.Name, attr.Value);
            }

            return result;
        }

        /// <summary>
        /// Attached but not pushed, so nothing that follows is nested inside it.
        /// </summary>
        private void ProcessEmptyNode(XmlElement elem)
        {
            this.Assert(this.nodeStack.Count > 0, "");
            this.nodeStack.Peek().AppendChild(elem);
        }

        private void ProcessTextNode(string text)
        {
            this.FlushPendingStack();

            this.Assert(this.nodeStack.Count > 0, "");

            XmlElement parent = this.nodeStack.Peek();

            XmlText xText = xdoc.CreateTextNode(text);
            parent.AppendChild(xText);
        }

        private void ProcessComment(string text)
        {
            this.FlushPendingStack();

            this.Assert(this.nodeStack.Count > 0, "");

            XmlElement parent = this.nodeStack.Peek();

            XmlComment xcomment = xdoc.CreateComment(text);
            parent.AppendChild(xcomment);
        }

        private void ProcessPendingNode(XmlElement elem)
        {
            // push node on pendings
            this.pendingStack.Push(elem);

            // note: never call ProcessNewNode for a pending
            // pended nodes are flushed under the following conditions:
            //  a) when a text node contians new data
            //  b) when the matching close tag is found
        }

        /// <summary>
        /// Example, if b is a pending tag and p a closed tag: for b, x, p, y, the text x lands in b
        /// under the root; opening p pops b and queues a clone; p becomes the root's child; and y
        /// flushes the clone into p, giving b(x) and p(b(y)).
        /// </summary>
        private void ProcessNewNode(XmlElement elem)
        {
            if (HtmlTextTags.IsClosedTag(elem.LocalName))
            {
                while (this.nodeStack.Count > 0 && HtmlTextTags.IsPendingTag(this.nodeStack.Peek().LocalName))
                {
                    XmlElement pending = this.nodeStack.Pop();
                    this.Assert(this.nodeStack.Count > 0, "");
                    this.pendingStack.Push(this.ClonedNode(pending));
                }
            }
            if (this.nodeStack.Count > 0)
            {
                XmlElement prev = this.nodeStack.Peek();
                // A buddy of the current top replaces it as the open element and becomes its
                // sibling, not its child. If that empties the stack, the new element is pushed
                // without a parent.
                if (HtmlTextTags.IsBuddyTag(prev.LocalName, elem.LocalName))
                {
                    this.nodeStack.Pop();
                    prev = this.nodeStack.Count > 0 ? this.nodeStack.Peek() : null;
                }
                if (prev != null)
                {
                    prev.AppendChild(elem);
                }
            }
            this.nodeStack.Push(elem);
        }

        private bool IsPending(string local)
        {
            return this.nodeStack.Any(x => x.LocalName == local);
        }

        private void ProcessCloseTag(string local)
        {
            this.Assert(this.nodeStack.Count > 0, "");
            // A close tag for a pending element that never received text attaches that element
            // empty to the current parent.
            if (this.pendingStack.Count > 0)
            {
                if (this.pendingStack.Peek().LocalName == local)
                {
                    XmlElement pending = this.pendingStack.Pop();
                    this.Assert(this.nodeStack.Count > 0, "");
                    this.nodeStack.Peek().AppendChild(pending);
                    return;
                }
            }
            // Close tags with no open element of that name are ignored. Otherwise elements are
            // popped up to and including the match, never the root, and pending tags popped along
            // the way are queued as clones.
            if (this.IsPending(local))
            {
                while (this.nodeStack.Count > 1)
                {
                    XmlElement elem = this.nodeStack.Pop();
                    if (elem.LocalName == local) return;
                    if (HtmlTextTags.IsPendingTag(elem.LocalName))
                    {
                        this.pendingStack.Push(this.ClonedNode(elem));
                    }
                }
            }
        }

        /// <summary>
        /// Recursing before attaching makes the oldest queued element attach first. With b pushed
        /// before i, b goes under the current top, i nests inside b, and both stay open.
        /// </summary>
        private void FlushPendingStack()
        {
            if (this.pendingStack.Count > 0)
            {
                XmlElement pelem = this.pendingStack.Pop();
                this.FlushPendingStack();
                this.Assert(this.nodeStack.Count > 0, "");
                this.nodeStack.Peek().AppendChild(pelem);
                this.nodeStack.Push(pelem);
            }
        }

        private void ProcessAttributes(XmlElement elem)
        {
            // Stops at end of input or at either tag-closing token. Parse then checks for
            // TokEndTag to treat the element as empty. Attribute names keep their case, while tag
            // names are lowercased.
            while (tok.TokenType != HtmlTextToken.TokEOF && tok.TokenType != HtmlTextToken.TokTagClose && tok.TokenType != HtmlTextToken.TokEndTag)
            {
                if (tok.TokenType == HtmlTextToken.TokIdent)
                {
                    string name = tok.TokenText;
                    tok.Advance();
                    tok.Skip();
                    string value = tok.TokenText;
                    elem.SetAttribute(name, value);
                }
                tok.MoveNext();
            }
        }
    }
}
