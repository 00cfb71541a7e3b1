using ChartPanels;

/// <summary>
/// A titled view model with no members of its own.
/// </summary>
internal sealed class EmptyStringSource : TitledViewModel
{
}
