/*
 * Bundles what one chart render pass needs into a single event argument: the render context, the
 * series to lay out, optional vertical and horizontal scroll offsets, and a start and end index.
 * The constructor fixes every value, and the members only read them back. GetVisibleSeries derives
 * its result from the stored series.
 */
using BRARIVIA.Rendering.Context;

using System;
using System.Collections.Generic;
using System.Linq;

sealed class ChartRenderEventArgs : EventArgs
{
    readonly RenderContext renderContext;
    readonly IEnumerable<ILayoutElement> series;
    readonly double? verticalScrollOffset;
    readonly double? horizontalScrollOffset;
    readonly int startIndex;
    readonly int endIndex;

    public ChartRenderEventArgs(RenderContext renderContext, IEnumerable<ILayoutElement> series, double? verticalScrollOffset, double? horizontalScrollOffset, int startIndex, int endIndex)
    {
        this.renderContext = renderContext;
        this.series = series;
        this.verticalScrollOffset = verticalScrollOffset;
        this.horizontalScrollOffset = horizontalScrollOffset;
        this.startIndex = startIndex;
        this.endIndex = endIndex;
    }

    public RenderContext GetRenderContext()
    {
        return renderContext;
    }

    public IEnumerable<ILayoutElement> GetSeries()
    {
        return series;
    }

    /// <summary>
    /// The filter is deferred, so each enumeration re-reads the stored sequence and each element's
    /// Visible flag at that moment. A series hidden between two loops drops out of the second.
    /// </summary>
    public IEnumerable<ILayoutElement> GetVisibleSeries()
        => GetSeries().Where(element => element.Visible);

    public double? VerticalScrollOffset
    {
        get
        {
            return verticalScrollOffset;
        }
    }

    public double? GetHorizontalScrollOffset()
    {
        return horizontalScrollOffset;
    }

    public int GetStartIndex()
    {
        return startIndex;
    }

    public int GetEndIndex()
    {
        return endIndex;
    }
}
