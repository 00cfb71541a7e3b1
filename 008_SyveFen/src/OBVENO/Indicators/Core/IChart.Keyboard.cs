namespace OBVENO.Indicators
{
    /// <summary>
    /// The chart's keyboard, apart from the rest so that this loads where WPF types are not at hand.
    /// </summary>
    public partial interface IChart
    {
        IKeyboardInfo KeyboardInfo { get; }
    }
}
