/*
 * StartupView only loads its markup. StatisticsHeaderViewModelBase holds a header string and a
 * trading-statistics object as notifying properties. Derived classes compute the header text and
 * react when the statistics object is replaced, and RefreshHeader recomputes the header.
 */
namespace ChartPanels
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using OBVENO.DataFeedsCore.Statistics;
    using DevExpress.Mvvm;

    internal sealed partial class StartupView : UserControl
    {
        public StartupView()
        {
            this.InitializeComponent();
        }
    }

    [ClassFeature]
    internal abstract class StatisticsHeaderViewModelBase : ViewModelBase
    {
        [FieldDescription]
        private string _header;

        [FieldDescription(DisplayName = "OnStatisticsChanged")]
        private ITradingStatistics _tradingStatistics;

        protected abstract string GetHeaderText();

        protected abstract void OnTradingStatisticsChanged();

        public void RefreshHeader()
        {
            Header = GetHeaderText();
        }

        public string Header
        {
            get => _header;
            set
            {
                // Equal values return early, so RefreshHeader raises no notification when the text
                // is unchanged.
                if (EqualityComparer<string>.Default.Equals(_header, value))
                    return;

                _header = value;
                RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805264672));
            }
        }

        public ITradingStatistics TradingStatistics
        {
            get => _tradingStatistics;
            set
            {
                if (EqualityComparer<ITradingStatistics>.Default.Equals(_tradingStatistics, value))
                    return;

                _tradingStatistics = value;
                RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805257474));
                // The hook runs after the property notification, so bound views already see the
                // new object; assigning the same instance skips both.
                OnTradingStatisticsChanged();
            }
        }
    }
}
