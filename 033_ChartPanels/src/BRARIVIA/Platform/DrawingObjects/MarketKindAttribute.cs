using System;

namespace BRARIVIA.Platform.DrawingObjects
{
    /// <summary>
    /// Layer a drawing object is drawn on.
    /// </summary>
    public enum DrawingLayers : byte
    {
        Background,
    }

    /// <summary>
    /// Marks the layer a drawing object is drawn on: a number, or the layer (either given as its value).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class MarketKindAttribute : Attribute
    {
        public MarketKindAttribute(object kind)
        {
            Kind = System.Convert.ToInt32(kind);
        }

        public int Kind { get; }
    }
}
