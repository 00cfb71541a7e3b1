using System;
using System.Drawing;
using System.Runtime.Serialization;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;

namespace BRARIVIA.Platform.DrawingObjects;

/// <summary>
/// An arrow marker pointing up at one bar and price.
/// </summary>
[DataContract]
[ChartKind(1)]
[MarketKind(0)]
public sealed class UpArrow : OnePointMarker
{
    public UpArrow(ChartViewModel chart) : base(chart, 15) => folderPath = nameof(UpArrow);

    protected override Rectangle DrawShape(RenderContext context, System.Drawing.Color color, int x, int y)
    {
        // The tip is at the price, the head takes the upper third and the shaft hangs below it
        // down to the bottom of a box Sizee tall and two thirds of it wide.
        var third = Sizee / 3;
        var shaft = Math.Max(1, third / 2);
        Point[] arrow =
        {
            new Point(x, y), new Point(x + third, y + third), new Point(x + shaft, y + third),
            new Point(x + shaft, y + 3 * third), new Point(x - shaft, y + 3 * third),
            new Point(x - shaft, y + third), new Point(x - third, y + third)
        };
        context.FillPolygon(color, arrow);
        return new Rectangle(x - third, y, third * 2, third * 3);
    }

    public override string ToString() => Strings.UpArrow;
}
