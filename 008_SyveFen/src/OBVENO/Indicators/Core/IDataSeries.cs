using System.ComponentModel;

namespace OBVENO.Indicators
{
    /// <summary>
    /// One series of values an indicator computes, one value for each bar.
    /// </summary>
    public interface IDataSeries : INotifyPanelPropertyChanged
    {
        string Name { get; }

        DataSeriesType Type { get; }

        /// <summary>
        /// Alerts on drawn levels do not look at this series.
        /// </summary>
        bool IgnoredByAlerts { get; set; }

        int Count { get; }

        /// <summary>
        /// The series is computed but not drawn.
        /// </summary>
        bool IsHidden { get; set; }

        /// <summary>
        /// The series is drawn over the price bars rather than under them.
        /// </summary>
        bool DrawAbovePrice { get; set; }

        /// <summary>
        /// The series' value labels are written short (thousands as K and so on) where the chart
        /// has that mode on.
        /// </summary>
        bool UseMinimizedModeIfEnabled => false;

        decimal this[int bar] { get; set; }

        void Clear();

        /// <summary>
        /// Tells the series apart from the others of its panel (state kept per series is keyed by it).
        /// </summary>
        int Id => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// Alerts on drawn levels start again with each new bar.
        /// </summary>
        bool ResetAlertsOnNewBar => false;

        /// <summary>
        /// A series that reports no change of its own to its panel.
        /// </summary>
        event PropertyChangedEventHandler INotifyPanelPropertyChanged.PanelPropertyChanged
        {
            add { }
            remove { }
        }
    }

    /// <summary>
    /// Something drawn on an indicator's panel that tells the panel when it must be drawn again.
    /// </summary>
    public interface INotifyPanelPropertyChanged
    {
        event PropertyChangedEventHandler PanelPropertyChanged;
    }

    /// <summary>
    /// Base of the series drawn on a panel apart from the indicator's values (its levels).
    /// </summary>
    public abstract class BaseDataSeries<T> : INotifyPanelPropertyChanged
    {
        public event PropertyChangedEventHandler PanelPropertyChanged;

        protected void RaisePanelPropertyChanged(string propertyName)
            => PanelPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
