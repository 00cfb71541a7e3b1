/*
 * Checks the HTML-to-XAML converter by loading its output as XML and querying it with XPath under
 * the WPF presentation namespace. The assertions therefore follow the element tree rather than
 * exact text. The one exception is the inline case, which is compared as a whole string. One fact
 * covers block and inline conversion with an inline style; the other covers colour taken from a
 * style sheet in the same HTML.
 */
using System.Xml;
using BRARIVIA.Docking.HtmlToXaml;
using Xunit;

namespace Program.Tests.Docking
{
    /// <summary>
    /// 014's HTML-to-XAML converter, as the news page and the HTML behaviors call it: blocks become paragraphs and
    /// lists, inline tags become bold and linked spans, styles give colours, and inline output keeps blocks on lines.
    /// </summary>
    public class HtmlToXamlConverterTests
    {
        /// <summary>
        /// The converter writes its output in this namespace, and XPath must bind it to a prefix
        /// (here x) to match any element.
        /// </summary>
        private const string Ns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        [Fact]
        public void ConvertsBlocksInlinesLinksAndStyles()
        {
            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml(
                "<h2>News</h2><p style=\"color:#FF0000\">Rates <b>up</b><br>see <a href=\"https://example.org/n\">more</a></p><ul><li>one<li>two</ul>",
                XamlOutputTypes.FlowDocument);

            var doc = new XmlDocument();
            doc.LoadXml(xaml);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("x", Ns);

            Assert.Equal("FlowDocument", doc.DocumentElement.LocalName);
            Assert.Equal(Ns, doc.DocumentElement.NamespaceURI);

            // The h2 becomes a bold paragraph, the first in the document.
            XmlElement heading = (XmlElement)doc.SelectSingleNode("/x:FlowDocument/x:Paragraph[1]", ns);
            Assert.Equal("Bold", heading.GetAttribute("FontWeight"));
            Assert.Equal("News", heading.SelectSingleNode("x:Run/@Text", ns).Value);

            XmlElement paragraph = (XmlElement)doc.SelectSingleNode("/x:FlowDocument/x:Paragraph[2]", ns);
            // The inline style's colour lands on the paragraph's Foreground exactly as written.
            Assert.Equal("#FF0000", paragraph.GetAttribute("Foreground"));
            Assert.Equal("up", paragraph.SelectSingleNode("x:Bold/x:Run/@Text", ns).Value);
            Assert.NotNull(paragraph.SelectSingleNode("x:LineBreak", ns));
            Assert.Equal("https://example.org/n", paragraph.SelectSingleNode("x:Hyperlink/@NavigateUri", ns).Value);

            XmlNodeList items = doc.SelectNodes("/x:FlowDocument/x:List/x:ListItem", ns);
            Assert.Equal(2, items.Count);
            // The second li, though never closed, still becomes its own list item that wraps a
            // paragraph.
            Assert.Equal("two", items[1].SelectSingleNode("x:Paragraph/x:Run/@Text", ns).Value);

            string inline = HtmlToXamlConverter.ConvertHtmlToXaml("<p>a</p>b", XamlOutputTypes.Inline);
            // In inline output the paragraph becomes a Span, and a LineBreak separates it from the
            // loose text after it.
            Assert.Equal($"<Span xmlns=\"{Ns}\"><Span><Run Text=\"a\" /></Span><LineBreak /><Run Text=\"b\" /></Span>", inline);
        }

        [Fact]
        public void A_style_sheet_gives_its_elements_their_colour()
        {
            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml("<style>p {color:red}</style><p>Rates</p>", XamlOutputTypes.FlowDocument);

            var doc = new XmlDocument();
            doc.LoadXml(xaml);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("x", Ns);

            // Found by its text rather than by position. The colour name from the sheet is kept as
            // written: red.
            XmlElement paragraph = (XmlElement)doc.SelectSingleNode("/x:FlowDocument/x:Paragraph[x:Run/@Text='Rates']", ns);
            Assert.Equal("red", paragraph.GetAttribute("Foreground"));
        }
    }
}
