using System.Drawing;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A part of the chart with the region it is drawn in.
    /// </summary>
    public interface IContainer
    {
        Rectangle Region { get; }
    }
}
