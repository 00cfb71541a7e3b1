/// <summary>
/// The part of a chart that the mouse went down on, as ChartInputHandler tracks it until the
/// button is released.
/// </summary>
public enum SelectedObject
{
    Unknown,
    Panel,
    ChartArea,
    PriceAxis,
    BottomAxis,

    // names the chart renderer (033) reads
    InstrumentLabel,
    StopLoss,
    TakeProfit
}
