/*
 * Attached properties let XAML give a TextBlock or ContentControl text that DevExpress
 * TextSplitterHelper splits into at most two lines, with an optional arrow after the text.
 * Attaching the behavior, or changing Text, SplitMethod or ShowArrow, leads to ApplyText.
 * ApplyText reads the current values of the other properties, splits the text and rewrites the
 * element's content. ArrowTemplate has no change callback, so a new template only shows up the
 * next time one of the other triggers re-applies.
 */
namespace ChartPanels {
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Utils.Common;

    public sealed class SplitTextBehavior : DevExpress.Mvvm.UI.Interactivity.Behavior<FrameworkElement> {
        /// <summary>
        /// Defaults to null, which ApplyText ignores, so the element keeps its own content until
        /// text is set.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached(
            EmbeddedStringLoader.Lookup(1805330443),
            typeof(string),
            typeof(SplitTextBehavior), new PropertyMetadata(null, OnTextChanged));

        /// <summary>
        /// Defaults to the enum's zero value and is passed straight to
        /// TextSplitterHelper.SplitText.
        /// </summary>
        public static readonly DependencyProperty SplitMethodProperty = DependencyProperty.RegisterAttached(
         EmbeddedStringLoader.Lookup(1805330454),
         typeof(DevExpress.Xpf.Bars.SplitTextMode),
         typeof(SplitTextBehavior), new PropertyMetadata(default(DevExpress.Xpf.Bars.SplitTextMode), OnSplitMethodChanged));

        public static readonly DependencyProperty ArrowTemplateProperty = DependencyProperty.RegisterAttached(
            EmbeddedStringLoader.Lookup(1805330660),
            typeof(DataTemplate),
            typeof(SplitTextBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false; it only takes effect on TextBlocks that also have an ArrowTemplate.
        /// </summary>
        public static readonly DependencyProperty ShowArrowProperty = DependencyProperty.RegisterAttached(
            EmbeddedStringLoader.Lookup(1805330680),
            typeof(bool),
            typeof(SplitTextBehavior), new PropertyMetadata(false, OnShowArrowChanged));

        /// <summary>
        /// Setting Text on an object that is not a FrameworkElement stores the value but displays
        /// nothing.
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var element = d as FrameworkElement;
            if (element is not null)
                ApplyText(element, e.NewValue?.ToString(), GetSplitMethod(element));
        }

        public static void SetText(DependencyObject d, string value) => d.SetValue(TextProperty, value);

        public static string GetText(DependencyObject d) => (string)d.GetValue(TextProperty);

        private static void OnSplitMethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var element = d as FrameworkElement;
            if (element is not null)
                ApplyText(element, GetText(element), (DevExpress.Xpf.Bars.SplitTextMode)e.NewValue);
        }

        public static void SetSplitMethod(DependencyObject d, DevExpress.Xpf.Bars.SplitTextMode value) => d.SetValue(SplitMethodProperty, value);

        public static DevExpress.Xpf.Bars.SplitTextMode GetSplitMethod(DependencyObject d) => (DevExpress.Xpf.Bars.SplitTextMode)d.GetValue(SplitMethodProperty);

        public static void SetArrowTemplate(DependencyObject d, DataTemplate value) => d.SetValue(ArrowTemplateProperty, value);

        public static DataTemplate GetArrowTemplate(DependencyObject d) => (DataTemplate)d.GetValue(ArrowTemplateProperty);

        /// <summary>
        /// This callback uses a direct cast, so d must be a FrameworkElement here.
        /// </summary>
        private static void OnShowArrowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var element = (FrameworkElement)d;
            var text = GetText(element);
            var splitMethod = GetSplitMethod(element);
            ApplyText(element, text, splitMethod);
        }

        public static void SetShowArrow(DependencyObject d, bool value) => d.SetValue(ShowArrowProperty, value);

        public static bool GetShowArrow(DependencyObject d) => (bool)d.GetValue(ShowArrowProperty);

        /// <summary>
        /// Applies once on attach, so values set before the behavior was attached still reach the
        /// element.
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();
            ApplyText(AssociatedObject, GetText(AssociatedObject), GetSplitMethod(AssociatedObject));
        }

        private static void ApplyText(FrameworkElement element, string text, DevExpress.Xpf.Bars.SplitTextMode splitMethod) {
            // On null or whitespace text, this returns without touching the element. Clearing Text
            // therefore leaves the last split content visible.
            if (text.IsNullOrWhiteSpace())
                return;
            string firstLine, secondLine;
            DevExpress.Xpf.Bars.TextSplitterHelper.SplitText(text, out firstLine, out secondLine, splitMethod);
            // TextBlock is tested first. An element that is neither a TextBlock nor a
            // ContentControl is left unchanged.
            var textBlock = element as TextBlock;
            if (textBlock is not null) {
                SetContent(textBlock, firstLine, secondLine);
                return;
            }

            var contentControl = element as ContentControl;
            if (contentControl is not null)
                SetContent(contentControl, firstLine, secondLine);
        }

        /// <summary>
        /// A ContentControl gets one plain string. For example, "Sales" and "Report" become "Sales"
        /// + Environment.NewLine + "Report". No arrow is ever added here.
        /// </summary>
        private static void SetContent(ContentControl control, string firstLine, string secondLine) {
            var builder = new StringBuilder();
            builder.Append(firstLine);
            if (!secondLine.IsNullOrWhiteSpace())
                builder.AppendLine().Append(secondLine);
            control.Content = builder.ToString();
        }

        private static void SetContent(TextBlock textBlock, string firstLine, string secondLine) {
            var inlines = textBlock.Inlines;
            // The inlines are cleared first so that each re-apply replaces the previous runs
            // instead of appending to them.
            inlines.Clear();

            if (!secondLine.IsNullOrWhiteSpace()) {
                inlines.Add(new Run(firstLine));
                inlines.Add(new LineBreak());
                inlines.Add(new Run(secondLine));
            }
            else {
                // With no second line, the first line is added as plain text without a LineBreak.
                inlines.Add(firstLine);
            }

            var showArrow = GetShowArrow(textBlock);
            var arrowTemplate = GetArrowTemplate(textBlock);
            // Both conditions must hold. LoadContent builds a new element on every apply, and that
            // element must be a UIElement to fit in an InlineUIContainer.
            if (arrowTemplate is not null && showArrow)
                inlines.Add(new InlineUIContainer((UIElement)arrowTemplate.LoadContent()));
        }
    }
}
