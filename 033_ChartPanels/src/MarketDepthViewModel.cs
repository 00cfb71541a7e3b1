/*
 * One row of market depth data for binding. The members are plain auto-properties, so setting them
 * raises no property-change notification through ViewModelBase.
 */
using DevExpress.Mvvm;
using System;

internal sealed class MarketDepthViewModel : ViewModelBase
{
    public DateTime Time { get; set; }
    public int Bid { get; set; }
    public string BidString { get; set; }
    public decimal TradesBid { get; set; }
    public decimal Between { get; set; }
    public decimal TradesAsk { get; set; }
    public int Ask { get; set; }
    public string AskString { get; set; }
    public decimal Delta { get; set; }
    public decimal CurrentDelta { get; set; }
}
