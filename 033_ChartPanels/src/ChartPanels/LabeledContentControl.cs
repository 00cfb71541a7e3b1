/*
 * ContentControl that adds a string Label dependency property, null by default, so its template
 * can show a caption beside the content.
 */
#pragma warning disable CS3016 // Атрибуты не разрешены атрибутам сборки

using System.Windows;
using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    ///     LabeledContentControl
    /// </summary>
    internal sealed class LabeledContentControl : ContentControl
    {
        /// <summary>
        /// Identifies the LabelProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(LabeledContentControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Получить
        /// </summary>
        public string Label
        {
            // Bindings and styles set the property directly, bypassing this wrapper, so logic
            // added to these accessors would not run for them.
            get => (string) GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }
}
