using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml;

namespace BRARIVIA.Docking.HtmlToXaml;

/// <summary>
/// HtmlCssParser collects css definitions from the style sheets of an html element tree,
/// parses them and stores them in an internal collection of css definitions.
/// </summary>
/// <remarks>
/// The parser expects the contents of CSS definitions as explained below:
/// <pre>
/// H1 { font-weight: "bold"; font-size:"14pt" }
/// .myStyle { background-color:"blue"; });
/// P.myClass1 { font-size:"12pt" }
/// DIV#myDiv1 { background-color:"red" }
/// UL LI { font-weight:"bold" }
/// </pre>
/// Inline @import statements are removed before the definitions are parsed.
/// </remarks>
internal sealed class HtmlCssParser
{
    #region Constructors

    public HtmlCssParser(XmlElement? htmlElement)
    {
        if (htmlElement != null)
        {
            XamlFromXmlNodeRecursive(htmlElement);
        }
    }

    #endregion Constructors

    #region Internal Methods

    // Recursively collects css definitions from the element tree
    public void XamlFromXmlNodeRecursive(XmlElement xmlNode)
    {
        // Link elements are skipped without descending into them, so only style elements feed the
        // parser.
        if (xmlNode.LocalName.ToLower() == @"link")
        {
            return;
        }
        if (xmlNode.LocalName.ToLower() != @"style")
        {
            // For all other tags, we just go through their childrens recursively
            for (XmlNode htmlChildNode = xmlNode.FirstChild; htmlChildNode != null; htmlChildNode = htmlChildNode.NextSibling)
            {
                if (htmlChildNode is XmlElement)
                {
                    XamlFromXmlNodeRecursive((XmlElement)htmlChildNode);
                }
            }
        }
        else
        {
            // All text and comment children are joined into one buffer, with @import statements
            // already stripped, and parsed in a single pass.
            var
                cssBuilder = new StringBuilder(); // Collect all css definitions as one string and parse it at once without the use of regular expressions

            for (XmlNode htmlChildNode = xmlNode.FirstChild; htmlChildNode != null; htmlChildNode = htmlChildNode.NextSibling)
            {
                if (htmlChildNode is XmlText || htmlChildNode is XmlComment)
                {
                    cssBuilder.Append(RemoveUnsupporedToken(htmlChildNode.Value));
                }
            }

            int currentIndex = 0;
            while (currentIndex < cssBuilder.Length)
            {
                int selectorBegin = currentIndex;
                for (; currentIndex < cssBuilder.Length && cssBuilder[currentIndex] != '{'; currentIndex++)    // Seek until first '{' - the begin of definition
                {
                    // An '@' inside the selector text skips to the next ';' and restarts the
                    // selector after it, so an at-rule never becomes part of a selector.
                    if (cssBuilder[currentIndex] == '@')
                    {
                        // Skip inline @import('url') command inside the CSS definition
                        for (; currentIndex < cssBuilder.Length && cssBuilder[currentIndex] != ';'; currentIndex++)
                        {
                        } // Pass the inline import statement and build the style without them
                        selectorBegin = currentIndex + 1;
                    }
                }

                // Text left over with no '{' is not a definition and is dropped.
                if (currentIndex >= cssBuilder.Length)
                {
                    break;
                }

                int definitionBegin = currentIndex;
                while (currentIndex < cssBuilder.Length && cssBuilder[currentIndex] != '}')
                {
                    // Seek until '}' - the end of definition
                    currentIndex++;
                }

                // The definition body drops the '{' and the '}', and a span of two characters or
                // fewer counts as empty. For "{a:b}" the body is "a:b".
                if (currentIndex - definitionBegin > 2)
                {
                    // This is not empty definition
                    AddStyle(cssBuilder.ToString(selectorBegin, definitionBegin - selectorBegin), cssBuilder.ToString(definitionBegin + 1, currentIndex - definitionBegin - 1));
                }

                // Steps past the closing '}' so the next selector starts after it; at the end of
                // the buffer there is nothing to skip.
                if (currentIndex < cssBuilder.Length)
                {
                    currentIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Extract import statements before adding other to the processed styles.
    ///
    /// http://www.w3.org/TR/REC-CSS1#at-import
    /// @import url;
    /// @import url list-of-media-descriptors;
    ///
    /// http://www.w3.org/TR/CSS2/cascade.html
    /// @import [ <url> | <string> ]
    /// [ media-group [',' media-group]* ]? ';'
    /// </summary>
    /// <param name="cssStyles">
    /// String with stylesheet definitions.
    /// </param>
    /// <returns>
    /// Output string with all @import statements replaced.
    /// </returns>
    private string RemoveUnsupporedToken(string cssStyles)
    {
        int atImportBegin = cssStyles.IndexOf(@"@import", StringComparison.Ordinal);
        if (atImportBegin < 0)
        {
            return cssStyles;
        }
        // The search for ';' starts two characters past the '@', which is still inside the
        // "@import" text.
        int atImportEnd = cssStyles.IndexOf(@";", atImportBegin + 2, StringComparison.Ordinal);
        if (atImportEnd < 0)
        {
            // An @import with no closing ';' drops everything from the '@' to the end.
            return cssStyles.Substring(0, atImportBegin);
        }

        // Resumes two characters past the ';', clamped to the length, and recurses so that each
        // later @import is also removed.
        return cssStyles.Substring(0, atImportBegin) + @" " + RemoveUnsupporedToken(cssStyles.Substring(Math.Min(atImportEnd + 2, cssStyles.Length)));
    }

    #endregion Internal Methods

    #region Internal Properties

    /// <summary>
    /// Retrieves the css definition of the latest style whose selector matches the last element of the context.
    /// </summary>
    /// <param name="styleName">
    /// The style name.
    /// </param>
    /// <param name="context">
    /// List of elements that are starting from the immediate parent of us this element
    /// and go back the graph to the root element.
    /// </param>
    /// <returns>
    /// If an element was not found returns null reference.
    /// </returns>
    public string? GetStyleValue(string styleName, List<XmlElement> context)
    {
        if (_styles != null)
        {
            // Walks backwards so the style added last wins when several selectors match.
            for (int styleIndex = _styles.Count - 1; styleIndex >= 0; --styleIndex)
            {
                // Only the last space-separated part of a descendant selector is compared, so "ul
                // li" matches any li whatever its ancestors. The context must be non-empty because
                // its last element is read.
                string[] selectorLevels = _styles[styleIndex].Selector.Split(' ');
                int indexInSelector = selectorLevels.Length - 1;
                var selector = selectorLevels[indexInSelector].Trim();
                if (SelectorMatchesPath(selector, context[^1]))
                {
                    return _styles[styleIndex].Property;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Parses an individual select that might contain style separators, checking whether the last element matches
    /// the argument xml element.
    /// </summary>
    /// <param name="singleSelector">
    /// The single selector.
    /// </param>
    /// <param name="lastContextElement">
    /// The last Context Element.
    /// </param>
    /// <returns>
    /// The selector matches path.
    /// </returns>
    private bool SelectorMatchesPath(string singleSelector, XmlElement lastContextElement)
    {
        if (singleSelector.Length == 0)
        {
            return false;
        }
        // A '.' takes precedence over a '#'. "div#a.b" is read as tag "div#a" with class "b".
        int indexOfClassOperator = singleSelector.IndexOf('.');
        int indexOfIdOperator = singleSelector.IndexOf('#');
        string? requiredClass = null;
        string? requiredId = null;
        string? requiredTagName = null;
        if (indexOfClassOperator >= 0)
        {
            if (indexOfClassOperator > 0)
            {
                requiredTagName = singleSelector.Substring(0, indexOfClassOperator);
            }

            requiredClass = singleSelector.Substring(indexOfClassOperator + 1);
        }
        else if (indexOfIdOperator >= 0)
        {
            if (indexOfIdOperator > 0)
            {
                requiredTagName = singleSelector.Substring(0, indexOfIdOperator);
            }

            requiredId = singleSelector.Substring(indexOfIdOperator + 1);
        }
        else
        {
            requiredTagName = singleSelector;
        }

        if (requiredTagName != null && requiredTagName != lastContextElement.LocalName)
        {
            return false;
        }

        if (requiredId != null && HtmlToXamlConverter.GetAttribute(lastContextElement, @"id") != requiredId)
        {
            return false;
        }

        // The class attribute must equal the required class exactly, so an element with several
        // classes does not match a single one.
        if (requiredClass != null && HtmlToXamlConverter.GetAttribute(lastContextElement, @"class") != requiredClass)
        {
            return false;
        }

        return true;  // This context matches given selector
    }

    #endregion Internal Properties

    #region Private Methods

    /// <summary>
    /// Splits comma-separated list of css selectors and
    /// stores a style for each of them.
    /// </summary>
    /// <param name="selector">
    /// Individual css selector.
    /// </param>
    /// <param name="definition">
    /// Css definition correspondent to selectorsList.
    /// </param>
    public void
        AddStyle(string selector, string definition)
    {
        // Selector and definition are lowercased here, so matching against element names assumes
        // lowercase tag names.
        selector = selector.Trim().ToLower();
        definition = definition.Trim().ToLower();
        if (selector.Length == 0 || definition.Length == 0)
        {
            return;
        }
        _styles ??= new List<HtmlCssStyle>();
        // Each selector in a comma list gets its own entry holding the same definition, in source
        // order, which GetStyleValue relies on for precedence.
        foreach (string singleSelector in selector.Split(','))
        {
            var selectorTrimmed = singleSelector.Trim();
            if (selectorTrimmed.Length > 0)
            {
                _styles.Add(new HtmlCssStyle(selectorTrimmed, definition));
            }
        }
    }

    private List<HtmlCssStyle>? _styles;

    #endregion Private Methods

    #region Private Fields

    #region Private Types

    private sealed class HtmlCssStyle
    {
        #region Public Constructors

        public
            HtmlCssStyle(string selector,
                string property)
        {
            Selector = selector;
            Property = property;
        }

        #endregion Public Constructors

        #region Public Fields

        public readonly
            string Property;

        public readonly
            string Selector;

        #endregion Public Fields
    }

    #endregion Private Types

    #endregion Private Fields
}
