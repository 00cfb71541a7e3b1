/*
 * Event data carrying one ColumnAlertParameter, set in the constructor and exposed read-only
 * through Parameter.
 */
using System;

namespace SyveFen.TradingModule.Columns
{
    public class ColumnAlertEventArgs : EventArgs
    {
        private readonly ColumnAlertParameter _parameter;

        public ColumnAlertEventArgs(ColumnAlertParameter parameter)
        {
            _parameter = parameter;
        }

        public ColumnAlertParameter Parameter => _parameter;
    }
}
