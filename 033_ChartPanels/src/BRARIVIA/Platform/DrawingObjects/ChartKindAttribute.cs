using System;

namespace BRARIVIA.Platform.DrawingObjects
{
    /// <summary>
    /// Tool group that a drawing object is listed under.
    /// </summary>
    public enum ToolCategories : byte
    {
        Fibonacci,
    }

    /// <summary>
    /// Marks the kind of chart tool a drawing object is: a number, or its tool group.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ChartKindAttribute : Attribute
    {
        public ChartKindAttribute(int kind)
        {
            Kind = kind;
        }

        public ChartKindAttribute(ToolCategories category)
            : this((int)category)
        {
        }

        public int Kind { get; }
    }
}
