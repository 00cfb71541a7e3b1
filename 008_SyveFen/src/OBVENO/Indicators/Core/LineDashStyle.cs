/*
 * Defines the two dash styles indicator lines use and converts each to the System.Drawing dash
 * style.
 */
using System.Drawing.Drawing2D;

namespace OBVENO.Indicators
{
    /// <summary>
    /// How a line is dashed.
    /// </summary>
    public enum LineDashStyle
    {
        Solid,
        Dash,
    }

    public static class LineDashStyleExtensions
    {
        /// <summary>
        /// Every value but Dash, even one cast from an undefined number, maps to Solid.
        /// </summary>
        public static DashStyle To(this LineDashStyle style) => style == LineDashStyle.Dash ? DashStyle.Dash : DashStyle.Solid;
    }
}
