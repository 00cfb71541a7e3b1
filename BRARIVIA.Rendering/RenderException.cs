using System;

namespace BRARIVIA.Rendering
{
    /// <summary>
    /// Thrown when a render surface or context cannot do what it was asked.
    /// </summary>
    public class RenderException : Exception
    {
        public RenderException(string message) : base(message)
        {
        }
    }
}
