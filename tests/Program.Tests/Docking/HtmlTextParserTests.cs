using System.Xml;
using BRARIVIA.Cdfx.Common.Extensions;
using Xunit;

namespace Program.Tests.Docking
{
    /// <summary>
    /// 014's HTML-to-XML parser on its tokenizer: missing close tags are planted, list items end each
    /// other, inline formatting carries on into the next block, entities are decoded.
    /// </summary>
    public class HtmlTextParserTests
    {
        [Fact]
        public void PlantsCloseTagsAndCarriesFormattingIntoTheNextBlock()
        {
            XmlElement root = HtmlTextParser.Parse("<UL><li class=\"x\" id=a>one &amp; <b>two<li>three</ul><p>A<br>B");

            Assert.Equal("Html", root.LocalName);
            XmlElement list = (XmlElement)root.FirstChild;
            Assert.Equal("ul", list.LocalName);
            Assert.Equal(2, list.ChildNodes.Count);

            XmlElement first = (XmlElement)list.ChildNodes[0];
            Assert.Equal("x", first.GetAttribute("class"));
            Assert.Equal("a", first.GetAttribute("id"));
            Assert.Equal("one & ", first.FirstChild.Value);
            Assert.Equal("<b>two</b>", first.LastChild.OuterXml);

            // The bold opened in the first item was never closed: it is reopened around the text of
            // the second item.
            Assert.Equal("<li><b>three</b></li>", list.ChildNodes[1].OuterXml);

            // Nor was it closed by the end of the list: it goes on in the paragraph after it.
            XmlElement paragraph = (XmlElement)root.LastChild;
            Assert.Equal("<p><b>A<br />B</b></p>", paragraph.OuterXml);
        }

        [Fact]
        public void KeepsASingleHtmlRootAndComments()
        {
            XmlElement root = HtmlTextParser.Parse("<html><body><!-- note --><div title='t'/>text</body></html>");

            Assert.Equal("html", root.LocalName);
            XmlElement body = (XmlElement)root.FirstChild;
            Assert.Equal("body", body.LocalName);
            Assert.Equal(XmlNodeType.Comment, body.ChildNodes[0].NodeType);
            Assert.Equal(" note ", body.ChildNodes[0].Value);
            Assert.Equal("t", ((XmlElement)body.ChildNodes[1]).GetAttribute("title"));
            Assert.Equal("text", body.ChildNodes[2].Value);
        }
    }
}
