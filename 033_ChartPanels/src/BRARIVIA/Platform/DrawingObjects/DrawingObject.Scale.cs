using BRARIVIA.Platform.Enums;

namespace BRARIVIA.Platform.DrawingObjects
{
    /// <summary>
    /// How the renderer orders and places a drawing object: on the price scale or in the chart
    /// area, and in which order among the others.
    /// </summary>
    public partial class DrawingObject
    {
        public DrawingObjectSettingsTypes SettingsTypeId { get; set; }

        /// <summary>
        /// The object belongs to the scale pass of the renderer rather than to the global one.
        /// </summary>
        public bool Scale { get; set; }

        public int ScaleZOrder { get; set; }

        public bool ScaleVisible { get; set; }

        public int ZOrder { get; set; }
    }
}
