namespace OBVENO.Drawings
{
    /// <summary>
    /// The candle price a moving average is taken of.
    /// </summary>
    public enum InputType
    {
        Open,
        High,
        Low,
        Close,
    }
}
