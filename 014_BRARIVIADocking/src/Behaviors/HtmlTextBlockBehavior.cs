/*
 * An InnerHtml attached property for TextBlock converts its HTML value to inline XAML, parses it,
 * and replaces the TextBlock's inlines with the result on each change. Plain, non-block HTML has
 * its newlines turned into br tags first, so the line breaks survive the conversion.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Linq;
using System.Text.RegularExpressions;
using Utils.Common;
using DevExpress.Mvvm.UI.Interactivity;
using System.Windows.Markup;
using BRARIVIA.Docking.HtmlToXaml;

namespace BRARIVIA.Docking.Behaviors {
    public class HtmlTextBlockBehavior : Behavior<TextBlock> {
        public static readonly DependencyProperty InnerHtmlProperty = DependencyProperty.RegisterAttached(
            nameof(GetInnerHtml).Remove(0, 3),
            typeof(string),
            typeof(HtmlTextBlockBehavior),
            new PropertyMetadata(null, OnInnerHtmlChanged)
        );

        /// <summary>
        /// This is a prefix match on the opening tag, so "&lt;P", "&lt;div class=..." and also
        /// "&lt;pre" all count as block content.
        /// </summary>
        static readonly Regex multilineRegex = new(@"<(p|div|blockquote)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        static void OnInnerHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var target = (TextBlock)d;
            var oldValue = e.NewValue as string ?? string.Empty;
            // The local variable holds the new value despite its name. Newlines are rewritten only
            // when no block tag is present. On Windows, "a\r\nb" becomes "a<br />b".
            if (!multilineRegex.IsMatch(oldValue)) {
                var result = oldValue.Replace(Environment.NewLine, "<br />");
                oldValue = result;
            }
            // Clear and AddRange run together, so the previous inlines are always replaced, never
            // appended to.
            var converted = ConvertToInlines(oldValue);
            target.Inlines.Clear();
            target.Inlines.AddRange(converted);
        }

        public static void SetInnerHtml(DependencyObject element, string value) {
            element.SetValue(InnerHtmlProperty, value);
        }
        public static string GetInnerHtml(DependencyObject element) {
            return (string)element.GetValue(InnerHtmlProperty);
        }


        /// <summary>
        /// Null or whitespace input yields no inlines without calling the converter. A parsed Span
        /// root is wrapped as a one-element sequence. Any other root is used as a sequence of
        /// inlines if it is one, and otherwise becomes empty.
        /// </summary>
        static IEnumerable<Inline> ConvertToInlines(string value) {
            if (value.IsNullOrWhiteSpace())
                return Enumerable.Empty<Inline>();
            var converted = XamlReader.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(value, XamlOutputTypes.Inline));
            var span = converted as Span;
            var enumerable = converted as IEnumerable<Inline>;
            return span is not null ? Enumerable.Repeat(span, 1) : enumerable ?? Enumerable.Empty<Inline>();
        }
    }
}
