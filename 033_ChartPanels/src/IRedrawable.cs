using OBVENO.Indicators;

/// <summary>
/// What draws a chart again when an online indicator asks it to.
/// </summary>
public interface IRedrawable
{
	void Redraw(RedrawArg arg);
}
