using System.Drawing;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A region of the chart that its owner sizes.
    /// </summary>
    public class Container : IContainer
    {
        public Rectangle Region { get; private set; }

        public void SetRegion(Rectangle region) => Region = region;
    }
}
