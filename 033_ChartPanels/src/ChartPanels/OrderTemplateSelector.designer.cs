using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using OBVENO.DataFeedsCore;

namespace ChartPanels {
    internal sealed class OrderTemplateSelector : DataTemplateSelector {
        private DataTemplate orderTypeTemplate;
        private DataTemplate defaultTemplate;
        private DataTemplate timeInForceListTemplate;
        private DataTemplate timeInForceTemplate;
        private DataTemplate stringTemplate;

        public DataTemplate OrderTypeTemplate {
            get => orderTypeTemplate;
            set => orderTypeTemplate = value;
        }

        public DataTemplate DefaultTemplate {
            get => defaultTemplate;
            set => defaultTemplate = value;
        }

        public DataTemplate TimeInForceListTemplate {
            get => timeInForceListTemplate;
            set => timeInForceListTemplate = value;
        }

        public DataTemplate TimeInForceTemplate {
            get => timeInForceTemplate;
            set => timeInForceTemplate = value;
        }

        public DataTemplate StringTemplate {
            get => stringTemplate;
            set => stringTemplate = value;
        }

        public override DataTemplate SelectTemplate(object item,
            DependencyObject container) {
            return item switch {
                OrderTypes => OrderTypeTemplate,
                IEnumerable<TimeInForce> => TimeInForceListTemplate,
                TimeInForce => TimeInForceTemplate,
                string => StringTemplate,
                _ => DefaultTemplate,
            };
        }
    }
}
