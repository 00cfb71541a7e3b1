/// <summary>
/// Sent through the messenger to ask open charts to redraw; it carries nothing.
/// </summary>
internal sealed class ChartRefreshMessage
{
}
