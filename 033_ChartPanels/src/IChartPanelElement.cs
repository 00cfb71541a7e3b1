/// <summary>
/// A node of a chart panel's settings tree that can be closed (taken out) on its own; a drawing
/// group closes all of its drawings with it.
/// </summary>
internal interface IChartPanelElement
{
	void Close();
}
