using System;

namespace OBVENO.Indicators
{
    /// <summary>
    /// The chart the indicator is on, its sessions and its GUI thread.
    /// </summary>
    public partial interface IIndicatorDataProvider
    {
        IChart ChartInfo { get; }

        IOnlineDataProvider OnlineDataProvider { get; }

        bool IsNewSession(DateTime time, DateTime prevBarDate);

        void DoActionInGuiThread(Action action);

        /// <summary>
        /// The ids of the chart's panels its indicators draw on; callers change it under its lock.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<string> Panels => null;
    }
}
