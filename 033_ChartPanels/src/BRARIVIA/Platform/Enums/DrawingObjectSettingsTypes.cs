namespace BRARIVIA.Platform.Enums
{
    /// <summary>
    /// The kind of settings a drawing object is kept with: scale objects are drawn on the price
    /// scale before the chart area is clipped, the others inside it.
    /// </summary>
    public enum DrawingObjectSettingsTypes
    {
        Chart,
        Scales
    }
}
