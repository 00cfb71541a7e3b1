namespace BRARIVIA.Rendering
{
    /// <summary>
    /// Handed to a render surface when it is made, for timing what it draws.
    /// </summary>
    public class Profiler
    {
    }
}
