using System;

namespace BRARIVIA.Platform.DrawingObjects
{
    /// <summary>
    /// Marks a drawing object's property that belongs to the chart it is drawn on; copying
    /// properties from another object skips it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class ChartPropertyAttribute : Attribute
    {
    }
}
