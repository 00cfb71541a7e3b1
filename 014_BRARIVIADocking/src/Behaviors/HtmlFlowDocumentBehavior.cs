/*
 * An InnerHtml attached property converts its HTML value to Section XAML, parses it, and replaces
 * the target's blocks with the single parsed block each time the value changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Docking;
using System.Windows.Markup;
using BRARIVIA.Docking.HtmlToXaml;

namespace BRARIVIA.Docking.Behaviors {
    public class HtmlFlowDocumentBehavior : Behavior<FlowDocument> {
        /// <summary>
        /// The registered name is "GetInnerHtml" minus its first three characters, which gives
        /// "InnerHtml" to match the Get/Set accessor pair.
        /// </summary>
        public static readonly DependencyProperty InnerHtmlProperty = DependencyProperty.RegisterAttached(
            nameof(GetInnerHtml).Remove(0, 3),
            typeof(string),
            typeof(HtmlFlowDocumentBehavior),
            new PropertyMetadata(null, OnInnerHtmlChanged)
        );

        static void OnInnerHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // The target must be a Section. Any other object, even the FlowDocument the behavior
            // type is declared for, throws on this cast.
            var target = (Section)d;
            // A null value is converted as an empty string, and the parsed root must cast to
            // Block.
            var converted = (Block)XamlReader.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(e.NewValue as string ?? string.Empty, XamlOutputTypes.Section));
            // Clearing before adding leaves exactly one block: the converted one.
            target.Blocks.Clear();
            target.Blocks.Add(converted);
        }

        public static void SetInnerHtml(DependencyObject element, string value) {
            element.SetValue(InnerHtmlProperty, value);
        }
        public static string GetInnerHtml(DependencyObject element) {
            return (string)element.GetValue(InnerHtmlProperty);
        }
    }
}
