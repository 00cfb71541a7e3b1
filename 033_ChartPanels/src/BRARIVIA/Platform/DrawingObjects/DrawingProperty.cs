namespace BRARIVIA.Platform.DrawingObjects
{
    /// <summary>
    /// A drawing object's property as the chart settings name it; the settings files import the
    /// name and use no member of it.
    /// </summary>
    public sealed class DrawingProperty
    {
    }
}
