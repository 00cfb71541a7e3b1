/// <summary>
/// A chart template or snapshot in the favourites lists, known by its name only.
/// </summary>
internal sealed class ChartTemplate2 : NamedViewModel
{
}
