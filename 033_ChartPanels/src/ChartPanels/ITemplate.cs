namespace ChartPanels
{
	/// <summary>
	/// A template's entry in the template lists: its name.
	/// </summary>
	internal sealed class ITemplate : NamedViewModel
	{
	}
}
