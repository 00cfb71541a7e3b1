using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace ChartPanels {
    public sealed class CellTemplateSelector : DataTemplateSelector {
        private DataTemplate readOnlyTemplate;

        private DataTemplate editableTemplate;

        public DataTemplate ReadOnlyTemplate {
            get => readOnlyTemplate;
            set => readOnlyTemplate = value;
        }

        public DataTemplate EditableTemplate {
            get => editableTemplate;
            set => editableTemplate = value;
        }

        public override DataTemplate SelectTemplate(object data, DependencyObject container) {
            if (data is EditGridCellData { Value: { } value }) {
                return SelectByValue(value);
            }

            return SelectByValue(data);
        }

        private DataTemplate SelectByValue(object value) {
            if (value is IInstrumentItem) {
                return EditableTemplate;
            }

            return ReadOnlyTemplate;
        }
    }
}
