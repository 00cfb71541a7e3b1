using SyveFen.Indicators.other;

namespace BRARIVIA.Platform.Tools
{
    /// <summary>
    /// A panel that stands in the chart's panel list without strategies or values of its own; the
    /// state box and the tooltips pass over it.
    /// </summary>
    public class FakePanel : Panel
    {
    }
}
