namespace OBVENO.Indicators
{
    /// <summary>
    /// The panel names an indicator can ask for.
    /// </summary>
    public static class IndicatorDataProvider
    {
        public const string NewPanel = "NewPanel";
    }
}
