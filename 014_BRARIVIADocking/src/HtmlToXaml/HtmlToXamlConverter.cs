/*
 * Converts HTML text into WPF flow-document XAML. HtmlTextParser first turns the text into an
 * element tree, and HtmlCssParser reads that tree's style sheets. ConvertHtmlToXaml then picks the
 * root element and walks the tree through WriteBlocks and WriteInlines, which call each other
 * recursively. Every method that writes an element pushes it onto the shared context list and pops
 * it before returning, so the style lookup always sees the path of open elements down to the node
 * being written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using BRARIVIA.Cdfx.Common.Extensions;

namespace BRARIVIA.Docking.HtmlToXaml;

/// <summary>
/// Turns HTML text (news, messages) into flow-document XAML: the HTML is planted into an element tree by
/// <see cref="HtmlTextParser"/>, block tags become paragraphs, sections and lists, inline tags become bold, italic,
/// underlined and linked spans, and colours and weights come from the style attribute and the page's style sheets.
/// </summary>
public static class HtmlToXamlConverter
{
    /// <summary>
    /// Each element is written in this namespace without a prefix, so the root declares it as the
    /// default namespace and its children inherit it.
    /// </summary>
    private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

    /// <summary>
    /// Only these element names are written as blocks; every other element, such as span or font,
    /// stays inside a paragraph's inline content.
    /// </summary>
    private static readonly HashSet<string> BlockTags = new(StringComparer.OrdinalIgnoreCase)
    {
        "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "ul", "ol", "li", "blockquote", "pre", "table", "tr", "td", "th",
        "body", "html", "section", "article", "header", "footer", "hr",
    };

    /// <summary>
    /// Point sizes apply only to a heading with no block children, because a heading that wraps
    /// blocks becomes a Section.
    /// </summary>
    private static readonly Dictionary<string, double> HeadingSizes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["h1"] = 24, ["h2"] = 20, ["h3"] = 17, ["h4"] = 15, ["h5"] = 13, ["h6"] = 12,
    };

    /// <summary>
    /// The XAML of the HTML as a FlowDocument, a Section (blocks) or a Span (inlines), in the WPF namespace.
    /// </summary>
    public static string ConvertHtmlToXaml(string htmlString, XamlOutputTypes outputType)
    {
        // Null input is parsed as empty text, which gives an empty root element.
        var html = HtmlTextParser.Parse(htmlString ?? string.Empty);
        var css = new HtmlCssParser(html);
        // Stack of the open elements, outermost first, passed to css.GetStyleValue so that rules
        // can match on an element's ancestors.
        var context = new List<XmlElement>();

        var builder = new StringBuilder();
        // The writer must be disposed, which flushes it, before the builder is read below.
        using (var writer = XmlWriter.Create(new StringWriter(builder, CultureInfo.InvariantCulture), new XmlWriterSettings { OmitXmlDeclaration = true }))
        {
            // Inline output puts the children as inlines in a Span; Section and every other value
            // write blocks, with the default using a FlowDocument root.
            switch (outputType)
            {
                case XamlOutputTypes.Inline:
                    writer.WriteStartElement("Span", XamlNamespace);
                    WriteInlines(writer, html, css, context);
                    break;
                case XamlOutputTypes.Section:
                    writer.WriteStartElement("Section", XamlNamespace);
                    WriteBlocks(writer, html, css, context);
                    break;
                default:
                    writer.WriteStartElement("FlowDocument", XamlNamespace);
                    WriteBlocks(writer, html, css, context);
                    break;
            }

            writer.WriteEndElement();
        }

        return builder.ToString();
    }

    /// <summary>
    /// The value of an attribute of the element whatever the case of its name, or null.
    /// </summary>
    public static string? GetAttribute(XmlElement element, string attributeName)
    {
        foreach (XmlAttribute attribute in element.Attributes)
        {
            if (string.Equals(attribute.Name, attributeName, StringComparison.OrdinalIgnoreCase))
                return attribute.Value;
        }

        return null;
    }

    private static bool IsBlock(XmlNode node) => node is XmlElement element && BlockTags.Contains(element.LocalName);

    /// <summary>
    /// Block children are written as blocks; runs of inline content between them go into one paragraph each.
    /// </summary>
    private static void WriteBlocks(XmlWriter writer, XmlElement parent, HtmlCssParser css, List<XmlElement> context)
    {
        // Runs of inline nodes are held here and flushed as one paragraph before each block, so
        // document order is kept. For example, "a <b>b</b> <p>c</p> d" gives Paragraph(Run "a ",
        // Bold, Run " "), then Paragraph(c), then Paragraph(Run " d"). Comments and other node
        // types are dropped.
        var pending = new List<XmlNode>();
        foreach (XmlNode child in parent.ChildNodes)
        {
            if (IsBlock(child))
            {
                WriteParagraph(writer, pending, css, context);
                WriteBlock(writer, (XmlElement)child, css, context);
            }
            else if (child is XmlElement || child is XmlText)
            {
                pending.Add(child);
            }
        }

        WriteParagraph(writer, pending, css, context);
    }

    private static void WriteParagraph(XmlWriter writer, List<XmlNode> inlines, HtmlCssParser css, List<XmlElement> context)
    {
        // An empty list, or one holding only blank text, writes no paragraph; the list is still
        // cleared so the caller can go on filling it.
        if (inlines.All(n => n is XmlText && string.IsNullOrWhiteSpace(n.Value)))
        {
            inlines.Clear();
            return;
        }

        writer.WriteStartElement("Paragraph", XamlNamespace);
        foreach (var inline in inlines)
            WriteInline(writer, inline, css, context);
        writer.WriteEndElement();
        inlines.Clear();
    }

    private static void WriteBlock(XmlWriter writer, XmlElement element, HtmlCssParser css, List<XmlElement> context)
    {
        var name = element.LocalName.ToLowerInvariant();
        // The element is pushed before its own style is looked up, and the finally block pops it
        // even if writing throws.
        context.Add(element);
        try
        {
            switch (name)
            {
                // A rule writes nothing at all.
                case "hr":
                    break;
                case "ul":
                case "ol":
                    writer.WriteStartElement("List", XamlNamespace);
                    // An ordered list is numbered, and an unordered list gets disc markers.
                    writer.WriteAttributeString("MarkerStyle", name == "ol" ? "Decimal" : "Disc");
                    WriteStyle(writer, element, css, context);
                    // Each child node of the list gets its own ListItem.
                    foreach (XmlNode child in element.ChildNodes)
                    {
                        writer.WriteStartElement("ListItem", XamlNamespace);
                        if (child is XmlElement item && item.LocalName.Equals("li", StringComparison.OrdinalIgnoreCase))
                        {
                            context.Add(item);
                            WriteBlocks(writer, item, css, context);
                            context.RemoveAt(context.Count - 1);
                        }
                        else if (child is XmlElement || !string.IsNullOrWhiteSpace(child.Value))
                        {
                            // A child that is not an li, or non-blank text, is wrapped in a
                            // paragraph of its own inside its item.
                            WriteParagraph(writer, new List<XmlNode> { child }, css, context);
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    break;
                default:
                    // An element with any block child becomes a Section of blocks; otherwise it
                    // becomes one Paragraph of inlines.
                    if (element.ChildNodes.Cast<XmlNode>().Any(IsBlock))
                    {
                        writer.WriteStartElement("Section", XamlNamespace);
                        WriteStyle(writer, element, css, context);
                        WriteBlocks(writer, element, css, context);
                    }
                    else
                    {
                        writer.WriteStartElement("Paragraph", XamlNamespace);
                        if (HeadingSizes.TryGetValue(name, out var size))
                        {
                            // For example, h2 is written with FontSize="20" and FontWeight="Bold",
                            // both before the style attributes.
                            writer.WriteAttributeString("FontSize", size.ToString(CultureInfo.InvariantCulture));
                            writer.WriteAttributeString("FontWeight", "Bold");
                        }

                        WriteStyle(writer, element, css, context);
                        WriteInlines(writer, element, css, context);
                    }

                    writer.WriteEndElement();
                    break;
            }
        }
        finally
        {
            context.RemoveAt(context.Count - 1);
        }
    }

    private static void WriteInlines(XmlWriter writer, XmlElement parent, HtmlCssParser css, List<XmlElement> context)
    {
        foreach (XmlNode child in parent.ChildNodes)
        {
            // In inline output a block becomes a styled Span followed by a LineBreak, so its
            // content ends on a line of its own.
            if (IsBlock(child))
            {
                // In inline output a block keeps its content on a line of its own.
                context.Add((XmlElement)child);
                writer.WriteStartElement("Span", XamlNamespace);
                WriteStyle(writer, (XmlElement)child, css, context);
                WriteInlines(writer, (XmlElement)child, css, context);
                writer.WriteEndElement();
                writer.WriteElementString("LineBreak", XamlNamespace, null);
                context.RemoveAt(context.Count - 1);
            }
            else
            {
                WriteInline(writer, child, css, context);
            }
        }
    }

    private static void WriteInline(XmlWriter writer, XmlNode node, HtmlCssParser css, List<XmlElement> context)
    {
        if (node is XmlText text)
        {
            // Whitespace runs shrink to a single space; text that is empty after this writes no
            // Run.
            var value = CollapseWhiteSpace(text.Value);
            if (value.Length > 0)
            {
                writer.WriteStartElement("Run", XamlNamespace);
                writer.WriteAttributeString("Text", value);
                writer.WriteEndElement();
            }

            return;
        }

        // Comments and any other non-element nodes write nothing.
        if (node is not XmlElement element)
            return;

        var name = element.LocalName.ToLowerInvariant();
        // A br writes a LineBreak and is never pushed onto the context.
        if (name == "br")
        {
            writer.WriteElementString("LineBreak", XamlNamespace, null);
            return;
        }

        context.Add(element);
        // Any other tag, such as span, font, s or sub, becomes a plain Span that carries only its
        // style.
        var tag = name switch
        {
            "b" or "strong" => "Bold",
            "i" or "em" => "Italic",
            "u" => "Underline",
            "a" => "Hyperlink",
            _ => "Span",
        };
        writer.WriteStartElement(tag, XamlNamespace);
        // NavigateUri is written only when href is an absolute URI; a relative or missing href
        // gives a Hyperlink with no target.
        if (tag == "Hyperlink" && Uri.TryCreate(GetAttribute(element, "href"), UriKind.Absolute, out var uri))
            writer.WriteAttributeString("NavigateUri", uri.ToString());
        // The attribute's value is trimmed to match what IsColor accepted.
        if (name == "font" && IsColor(GetAttribute(element, "color")))
            writer.WriteAttributeString("Foreground", GetAttribute(element, "color")!.Trim());
        WriteStyle(writer, element, css, context);
        WriteInlines(writer, element, css, context);
        writer.WriteEndElement();
        context.RemoveAt(context.Count - 1);
    }

    /// <summary>
    /// The colour, background, weight and slant that the style sheets and the element's own style attribute give
    /// it; the element's own values win.
    /// </summary>
    private static void WriteStyle(XmlWriter writer, XmlElement element, HtmlCssParser css, List<XmlElement> context)
    {
        // Style-sheet values come first and the style attribute's values follow them, so a later
        // key overwrites an earlier one. For example, a sheet giving "color:red" and an attribute
        // giving "color: blue" end as blue.
        var definitions = (css.GetStyleValue(element.LocalName, context) ?? string.Empty) + ";" + (GetAttribute(element, "style") ?? string.Empty);
        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var definition in definitions.Split(';'))
        {
            var colon = definition.IndexOf(':');
            // Pieces with no name before the colon are skipped, and quotes around a value are
            // removed.
            if (colon > 0)
                values[definition.Substring(0, colon).Trim()] = definition.Substring(colon + 1).Trim().Trim('"', '\'');
        }

        if (values.TryGetValue("color", out var color) && IsColor(color))
            writer.WriteAttributeString("Foreground", color);
        if (values.TryGetValue("background-color", out var background) && IsColor(background))
            writer.WriteAttributeString("Background", background);
        // The comparison is case-sensitive and numeric weights such as 700 do not match.
        if (values.TryGetValue("font-weight", out var weight) && (weight == "bold" || weight == "bolder"))
            writer.WriteAttributeString("FontWeight", "Bold");
        if (values.TryGetValue("font-style", out var style) && style == "italic")
            writer.WriteAttributeString("FontStyle", "Italic");
    }

    /// <summary>
    /// Colours that XAML reads as they are: #RGB forms and colour names.
    /// </summary>
    private static bool IsColor(string? value)
    {
        value = value?.Trim();
        if (string.IsNullOrEmpty(value))
            return false;
        if (value[0] == '#')
            return value.Length is 4 or 7 or 9 && value.Skip(1).All(Uri.IsHexDigit);
        // Only plain names made of letters pass, so functional forms such as "rgb(1,2,3)" are
        // rejected.
        return value.All(char.IsLetter);
    }

    /// <summary>
    /// Newlines and tabs count as whitespace too, and the result is not trimmed, so text that
    /// touches an element keeps its separating space.
    /// </summary>
    private static string CollapseWhiteSpace(string value) => System.Text.RegularExpressions.Regex.Replace(value, @"\s+", " ");
}
