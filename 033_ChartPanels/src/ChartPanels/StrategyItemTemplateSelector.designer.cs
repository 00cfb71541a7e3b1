using System.Windows;
using System.Windows.Controls;

namespace ChartPanels {
    internal sealed class StrategyItemTemplateSelector : DataTemplateSelector {
        private DataTemplate scalarTemplate;
        
        private DataTemplate listTemplate;

        private DataTemplate wrappedTemplate;

        public DataTemplate ScalarTemplate {
            get => scalarTemplate;
            set => scalarTemplate = value;
        }

        public DataTemplate ListTemplate {
            get => listTemplate;
            set => listTemplate = value;
        }

        public DataTemplate WrappedTemplate {
            get => wrappedTemplate;
            set => wrappedTemplate = value;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is PlaceholderItem) {
                return ScalarTemplate;
            }

            if (item is StrategyItemViewModel) {
                return ListTemplate;
            }

            if (item is StrategyTemplateViewModel) {
                return WrappedTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }

}
