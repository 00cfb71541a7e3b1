using System.Windows;
using System.Windows.Controls;

namespace ChartPanels {
    internal sealed class InstrumentTemplateSelector : DataTemplateSelector {
        private DataTemplate instrumentsTemplate;
        private DataTemplate defaultTemplate;

        public DataTemplate Instruments {
            get => instrumentsTemplate;
            set => instrumentsTemplate = value;
        }

        public DataTemplate DefaultTemplate {
            get => defaultTemplate;
            set => defaultTemplate = value;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            return item switch {
                NotifyingBase => DefaultTemplate,
                ExchangeTimeZoneViewModel _ => Instruments,
                _ => base.SelectTemplate(item, container),
            };
        }
    }
}
