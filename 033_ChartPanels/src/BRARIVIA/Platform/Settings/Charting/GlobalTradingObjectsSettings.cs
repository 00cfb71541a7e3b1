/*
 * Wraps an array of drawing objects, which stays null until assigned.
 */
using BRARIVIA.Platform.DrawingObjects;

namespace BRARIVIA.Platform.Settings.Charting
{
    public class GlobalTradingObjectsSettings
    {
        public DrawingObject[] DrawingObjects { get; set; }
    }
}
