/*
 * Attached Indicator property that turns a TextBlock into a help line for whatever object it is
 * given. Each change reruns ShowDescription, which fetches a help link from the object's type.
 * With no usable link the TextBlock is collapsed; otherwise its inlines are rebuilt as a
 * description label, a space and a hyperlink named after the object, whose command opens the link
 * through NetworkHelper.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using Utils.Common;

namespace ChartPanels
{
    /// <summary>
    ///     HelpLinkBehavior
    /// </summary>
    internal sealed class HelpLinkBehavior : Behavior<TextBlock>
    {
        /// <summary>
        /// Identifies the <see cref="IndicatorProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IndicatorProperty =
            DependencyProperty.RegisterAttached("Indicator",
                typeof(object),
                typeof(HelpLinkBehavior),
                new PropertyMetadata(null, ShowDescriptionCallback));

        /// <summary>
        /// The target is cast to TextBlock, so the property may only be set on TextBlocks; any
        /// other element throws InvalidCastException on change.
        /// </summary>
        private static void ShowDescriptionCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ShowDescription((TextBlock) d, e.NewValue);

        /// <summary>
        ///     Установка <see cref="IndicatorProperty" />
        /// </summary>
        public static void SetIndicator(DependencyObject d, object s) => d.SetValue(IndicatorProperty, s);

        /// <summary>
        ///     Получить <see cref="IndicatorProperty" />
        /// </summary>
        public static object GetIndicator(DependencyObject d) => d.GetValue(IndicatorProperty);

        private static void ShowDescription(TextBlock target, object value)
        {
            // A null value yields a null link, so clearing the property hides the TextBlock.
            var link = value is null ? null : value.GetType().GetHelpLink();
            if (link.IsNullOrWhiteSpace())
            {
                target.Visibility = Visibility.Collapsed;
                return;
            }

            target.Visibility = Visibility.Visible;

            // Clearing first keeps repeated changes from appending a second label and hyperlink.
            target.Inlines.Clear();
            target.Inlines.Add(new Run(Strings.DescriptionOf));
            target.Inlines.Add(new Run(" "));
            target.Inlines.Add(new Hyperlink(new Run(GetName(value)))
            {
                Command = new DelegateCommand<string>(url => NetworkHelper.OpenLink(url, true)), CommandParameter = link
            });
        }

        /// <summary>
        /// Name lookup order: DisplayNameAttribute on the type, then the value of a public Name
        /// property, then ToString when Name is absent or null.
        /// </summary>
        private static string GetName(object obj)
        {
            var type = obj.GetType();
            var displayNameAttr = type.GetCustomAttribute<DisplayNameAttribute>();
            return displayNameAttr != null
                       ? displayNameAttr.DisplayName
                       : type.GetProperty("Name")?.GetValue(obj)?.ToString() ?? obj.ToString();
        }
    }
}
