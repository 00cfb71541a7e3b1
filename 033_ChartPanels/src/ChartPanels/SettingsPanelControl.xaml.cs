/*
 * Holds the settings panel code-behind and a selector that picks a vertical or horizontal template
 * from a TemplateItemViewModel's Orientation.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

internal sealed partial class SettingsPanelControl : UserControl
{
    public SettingsPanelControl()
    {
        this.InitializeComponent();
    }
}

internal sealed class WorkingTimeTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Both templates come from their setters. A template that is never set is returned as null.
    /// </summary>
    private DataTemplate verticalTemplate;
    private DataTemplate horizontalTemplate;

    public DataTemplate VerticalTemplate
    {
        get => verticalTemplate;
        set => verticalTemplate = value;
    }

    public DataTemplate HorizontalTemplate
    {
        get => horizontalTemplate;
        set => horizontalTemplate = value;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is TemplateItemViewModel viewModel)
        {
            switch (viewModel.Orientation)
            {
                case TemplateOrientation.Horizontal:
                    return HorizontalTemplate;

                case TemplateOrientation.Vertical:
                    return VerticalTemplate;
            }
        }

        // Reached for items that are not TemplateItemViewModel, and for any Orientation other than
        // Horizontal or Vertical, because the switch has no default.
        return base.SelectTemplate(item, container);
    }
}
