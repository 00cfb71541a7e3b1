using OBVENO.Indicators;

/// <summary>
/// What draws a chart again when an indicator asks for it.
/// </summary>
public interface IRedrawable
{
    void Redraw(RedrawArg arg);
}
