namespace SyveFen.Chartingg
{
    /// <summary>
    /// The chart view whose captions the chart engine fills: the instrument and time frame labels
    /// and the instrument's tooltip; closing it tears the view down.
    /// </summary>
    public interface IChart
    {
        string InstrumentLabel { get; set; }

        string TimeFrameLabel { get; set; }

        void SetInstrumentToolTip(string value);

        void Close();
    }
}
