/*
 * Uses ItemTemplate for MessageDialogInfo items and ListTemplate for any sequence of
 * SubscriptionPeriod. Any other item goes to the base selector.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

internal sealed class DateTimeRangeTemplateSelector : DataTemplateSelector
{
    public DataTemplate ItemTemplate { get; set; }
    public DataTemplate ListTemplate { get; set; }
        
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // MessageDialogInfo is checked first, so it wins if an item matches both checks.
        if (item is MessageDialogInfo)
            return ItemTemplate;
        if (item is IEnumerable<SubscriptionPeriod>)
            return ListTemplate;
            
        return base.SelectTemplate(item, container);
    }
}
