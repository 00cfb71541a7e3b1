using System;
using System.Drawing;
using System.Runtime.Serialization;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;

namespace BRARIVIA.Platform.DrawingObjects;

/// <summary>
/// A filled triangle marker, pointing up, at one bar and price.
/// </summary>
[DataContract]
[ChartKind(1)]
[MarketKind(0)]
public sealed class Triangle : OnePointMarker
{
    public Triangle(ChartViewModel chart) : base(chart, 12) => folderPath = nameof(Triangle);

    protected override Rectangle DrawShape(RenderContext context, System.Drawing.Color color, int x, int y)
    {
        // The triangle stands on its base, centred on the bar, with the price at its middle:
        // Sizee wide and Sizee tall.
        var half = Sizee / 2;
        Point[] triangle = { new Point(x, y - half), new Point(x + half, y + half), new Point(x - half, y + half) };
        context.FillPolygon(color, triangle);
        return new Rectangle(x - half, y - half, half * 2, half * 2);
    }

    public override string ToString() => Strings.Triangle;
}
