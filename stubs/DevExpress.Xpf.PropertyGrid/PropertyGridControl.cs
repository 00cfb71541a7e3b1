// Stand-in for DevExpress.Xpf.PropertyGrid (DevExpress WPF property grid): the grid, its rows, cell editors, property
// definitions (held as the grid's logical children) and the brush editor derive from the nearest WPF classes and keep what
// is set on them.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using IDefaultEditorViewInfo = DevExpress.Xpf.Editors.Settings.IDefaultEditorViewInfo;

namespace DevExpress.Xpf.PropertyGrid
{
    /// <summary>The grid's view of its rows, inside the grid's template (it holds the scroll viewer).</summary>
    public class PropertyGridView : Control
    {
    }

    [System.Windows.Markup.ContentProperty(nameof(PropertyDefinitions))]
    public class PropertyGridControl : Control
    {
        public PropertyGridControl()
        {
            PropertyDefinitions.CollectionChanged += (sender, e) =>
            {
                foreach (object definition in e.OldItems ?? Array.Empty<object>())
                    RemoveLogicalChild(definition);
                foreach (object definition in e.NewItems ?? Array.Empty<object>())
                    AddLogicalChild(definition);
            };
        }

        /// <summary>The grid's property definitions; each is a logical child of the grid.</summary>
        public System.Collections.ObjectModel.ObservableCollection<PropertyDefinitionBase> PropertyDefinitions { get; } = new();

        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGridControl),
            new PropertyMetadata(null, (d, e) => ((PropertyGridControl)d).OnSelectedObjectChanged(e.OldValue, e.NewValue)));

        /// <summary>
        /// Empty in this stub, so setting SelectedObject builds no rows, whereas the DevExpress
        /// grid rebuilds its rows from the new object.
        /// </summary>
        protected virtual void OnSelectedObjectChanged(object oldValue, object newValue)
        {
        }

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        public SearchControl SearchControl => GetTemplateChild("PART_SearchControl") as SearchControl;

        /// <summary>Asks, for a row about to be shown, whether it starts expanded.</summary>
        public event CustomExpandEventHandler CustomExpand;

        /// <summary>
        /// Nothing in this stub calls this method, so CustomExpand fires only when a subclass
        /// raises it; the DevExpress grid raises the event itself as it shows rows.
        /// </summary>
        protected virtual void OnCustomExpand(CustomExpandEventArgs e) => CustomExpand?.Invoke(this, e);

        public object GetRowValueByRowPath(string path)
        {
            object value = SelectedObject;
            if (string.IsNullOrEmpty(path))
                return value;
            foreach (string name in path.Split('.'))
            {
                if (value == null)
                    return null;
                value = TypeDescriptor.GetProperties(value)[name]?.GetValue(value);
            }
            return value;
        }
    }

    public delegate void CustomExpandEventHandler(object sender, CustomExpandEventArgs e);

    public class CustomExpandEventArgs : EventArgs
    {
        public CustomExpandEventArgs(RowData row)
        {
            Row = row;
            IsExpanded = row.IsExpanded;
        }

        public RowData Row { get; }

        public bool IsExpanded { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// In this stub, rows are plain holders that keep what is set on them, and the grid never
    /// creates or fills any rows from its selected object.
    /// </summary>
    public class RowData : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(RowData), new PropertyMetadata(null));

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            nameof(IsExpanded), typeof(bool), typeof(RowData), new PropertyMetadata(false));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(RowData), new PropertyMetadata(false));

        public static readonly DependencyProperty EditSettingsProperty = DependencyProperty.Register(
            nameof(EditSettings), typeof(BaseEditSettings), typeof(RowData), new PropertyMetadata(null));

        public string FullPath { get; set; }

        public Type ValueType { get; set; }

        public PropertyDefinitionBase Definition { get; set; }

        public RowData Parent { get; set; }

        public int Level => Parent == null ? 0 : Parent.Level + 1;

        public bool IsCategory { get; set; }

        public bool IsCollectionRow { get; set; }

        public bool IsModifiableCollectionItem { get; set; }

        public bool CanExpand { get; set; }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public BaseEditSettings EditSettings
        {
            get => (BaseEditSettings)GetValue(EditSettingsProperty);
            set => SetValue(EditSettingsProperty, value);
        }
    }

    public class CellEditor : ContentControl
    {
        public static readonly DependencyProperty ValidationErrorProperty = DependencyProperty.Register(
            nameof(ValidationError), typeof(Editors.Validation.BaseValidationError), typeof(CellEditor), new PropertyMetadata(null));

        public Editors.Validation.BaseValidationError ValidationError
        {
            get => (Editors.Validation.BaseValidationError)GetValue(ValidationErrorProperty);
            set => SetValue(ValidationErrorProperty, value);
        }
    }

    public class PropertyDefinitionBase : FrameworkElement
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool?), typeof(PropertyDefinitionBase), new PropertyMetadata(null));

        public bool? IsReadOnly
        {
            get => (bool?)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }
    }

    public static class PropertyGridHelper
    {
        /// <summary>
        /// The property grid that holds the element: its nearest logical or visual ancestor of that type.
        /// </summary>
        public static PropertyGridControl GetPropertyGrid(DependencyObject element)
        {
            for (var current = element; current != null;
                 current = LogicalTreeHelper.GetParent(current) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null))
            {
                if (current is PropertyGridControl grid)
                    return grid;
            }

            return null;
        }
    }

    public class EditorColumn : IDefaultEditorViewInfo
    {
        public EditorColumn(RowData owner)
        {
            Owner = owner;
        }

        public RowData Owner { get; }
    }

    public class PropertyDefinition : PropertyDefinitionBase
    {
        public static readonly DependencyProperty CellTemplateSelectorProperty = DependencyProperty.Register(
            nameof(CellTemplateSelector), typeof(DataTemplateSelector), typeof(PropertyDefinition), new PropertyMetadata(null));

        /// <summary>Chooses the template of each cell the definition covers.</summary>
        public DataTemplateSelector CellTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(CellTemplateSelectorProperty);
            set => SetValue(CellTemplateSelectorProperty, value);
        }

        public static readonly DependencyProperty PathProperty = DependencyProperty.Register(
            nameof(Path), typeof(string), typeof(PropertyDefinition), new PropertyMetadata(null));

        public string Path
        {
            get => (string)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }
    }

    public class PopupBrushEdit : PopupBaseEdit
    {
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(
            nameof(Brush), typeof(Brush), typeof(PopupBrushEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Brush Brush
        {
            get => (Brush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }
    }
}
