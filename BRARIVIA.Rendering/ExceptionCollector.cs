namespace BRARIVIA.Rendering
{
    /// <summary>
    /// Collects the errors that a render surface meets while it draws.
    /// </summary>
    public class ExceptionCollector
    {
    }
}
