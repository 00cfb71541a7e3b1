namespace BRARIVIA.Rendering.SharpDX
{
    /// <summary>
    /// Description of adapter.
    /// </summary>
    public class VideoAdapterDescription
    {
        /// <summary>
        /// Gets or sets adapter identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets adapter description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets adapter dedicated video memory.
        /// </summary>
        public long DedicatedVideoMemory { get; set; }
    }
}
