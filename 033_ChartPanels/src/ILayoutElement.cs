/// <summary>
/// Column of a drawn grid that can be hidden; the renderer lays out only the visible ones.
/// </summary>
internal interface ILayoutElement
{
	bool Visible { get; }
}
