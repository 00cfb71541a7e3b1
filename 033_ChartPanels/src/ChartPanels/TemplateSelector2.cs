/*
 * Picks ExpandableTemplate for EnumValueItem entries and DefaultTemplate for any other item,
 * including null; a template left unset makes the selector return null.
 */
using BRARIVIA.Attributes;
using BRARIVIA.Platform.Settings.Charting;
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed class TemplateSelector2 : DataTemplateSelector
    {
        public DataTemplate? DefaultTemplate { get; set; }

        public DataTemplate? ExpandableTemplate { get; set; }

        public override DataTemplate? SelectTemplate(object? item, DependencyObject container)
        {
            return item is EnumValueItem
                ? ExpandableTemplate
                : DefaultTemplate;
        }
    }
}
