using System.Drawing;

namespace BRARIVIA.Rendering.Tools
{
    /// <summary>
    /// Pens of one pixel in the plain colours, each a new pen so that a change to one stays with its user.
    /// </summary>
    public static class RenderPens
    {
        public static RenderPen Black => new RenderPen(Color.Black);

        public static RenderPen White => new RenderPen(Color.White);
    }
}
