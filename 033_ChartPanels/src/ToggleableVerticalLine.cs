/*
 * Vertical line whose drawing depends on the public ShowOnChart field. The field defaults to
 * false, so a new line draws nothing until the field is set.
 */
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Rendering.Context;

/// <summary>
/// Вертикальная линия.
/// </summary>
public sealed class ToggleableVerticalLine : VerticalLine
{
    public ToggleableVerticalLine(ChartViewModel chart) : base(chart)
    {
    }

    /// <summary>
    /// Отображать на графике.
    /// </summary>
    public bool ShowOnChart;

    /// <inheritdoc />
    protected override void OnRender(RenderContext context)
    {
        // Returning early skips the base VerticalLine rendering completely.
        if (!this.ShowOnChart)
        {
            return;
        }

        base.OnRender(context);
    }
}
