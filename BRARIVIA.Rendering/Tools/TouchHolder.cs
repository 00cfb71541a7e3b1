namespace BRARIVIA.Rendering.Tools
{
    /// <summary>
    /// Remembers whether what it holds was used since the last sweep of a cache.
    /// </summary>
    public abstract class TouchHolder
    {
        public bool Touched { get; private set; }

        protected void Touch() => Touched = true;

        public void UnTouch() => Touched = false;
    }
}
