/*
 * Template selector for property grid cells. Before the base class picks the template, it binds
 * the cell editor's enabled state to an IsChecked property on the parent row's value. It also dims
 * the editor while it is disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;

namespace BRARIVIA.Editors.Selectors;

public class ChildFilterCellTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Opacity used for a disabled editor; an enabled editor gets 1.
    /// </summary>
    private double disabledOpacity = 0.6;

    public ChildFilterCellTemplateSelector()
    {
    }

    

    public double DisabledOpacity
    {
        get => disabledOpacity;
        set => disabledOpacity = value;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is RowData rowData && container is CellEditor editor)
        {
            // Child cells are enabled only while the parent row's value reports IsChecked true;
            // rowData.Parent is dereferenced, so every row reaching here must have a parent.
            editor.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(CheckEdit.IsChecked)) { Source = rowData.Parent.Value });
            // Opacity follows the editor's own IsEnabled, e.g. 0.6 when disabled and 1 when
            // enabled; DisabledOpacity is read now, so later changes affect only cells selected
            // afterwards.
            editor.SetBinding(UIElement.OpacityProperty, new Binding(nameof(CellEditor.IsEnabled))
            {
                Source = editor, Converter = new BooleanToObjectConverter
                {
                    FalseValue = DisabledOpacity, TrueValue = 1d
                }
            });
        }

        // This class only adds bindings; choosing the template itself is left to the base
        // selector.
        return base.SelectTemplate(item, container);
    }
}
