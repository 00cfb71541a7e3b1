/*
 * EnumComboBoxSettings creates combo-box editors whose items are the values of the edited row's
 * enum type; the other two classes are user controls that only load their markup.
 */
namespace ChartPanels
{
    using System;
    using System.Windows.Controls;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Editors.Helpers;
    using DevExpress.Xpf.Editors.Settings;
    using DevExpress.Xpf.PropertyGrid;

    public sealed partial class EnumComboBoxSettings : ComboBoxEditSettings
    {
        public EnumComboBoxSettings()
        {
            InitializeComponent();
        }

        public override IBaseEdit CreateEditor(bool assignEditorSettings, IDefaultEditorViewInfo defaultViewInfo, EditorOptimizationMode optimizationMode)
        {
            var editor = base.CreateEditor(assignEditorSettings, defaultViewInfo, optimizationMode);

            // Only a property grid EditorColumn carries the row's value type; in any other host
            // the base editor is returned unchanged.
            if (defaultViewInfo is not EditorColumn column)
                return editor;

            // Only a ComboBoxEdit from the base call takes the enum's values; any other editor is
            // used unchanged.
            if (editor is not ComboBoxEdit)
                return editor;

            var valueType = column.Owner.ValueType;
            // Nullable enums are unwrapped, so a row typed DayOfWeek? lists the DayOfWeek values;
            // a non-enum type makes Enum.GetValues throw ArgumentException.
            var enumType = Nullable.GetUnderlyingType(valueType) ?? valueType;
            var comboBox = (ComboBoxEdit)editor;
            comboBox.ItemsSource = Enum.GetValues(enumType);
            return comboBox;
        }
    }

    public sealed partial class SearchGridView2 : UserControl
    {
        public SearchGridView2()
        {
            InitializeComponent();
        }
    }

    [System.Runtime.InteropServices.Guid("BCDD43BC-803D-44C8-BC23-26945165F674")]
    public sealed partial class InfoView2 : UserControl
    {
        public InfoView2()
        {
            InitializeComponent();
        }
    }
}
