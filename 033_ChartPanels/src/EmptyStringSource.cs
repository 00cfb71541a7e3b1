/*
 * A TitledViewModel that adds nothing, passing its id and title getter to the base.
 */
using ChartPanels;

internal sealed class EmptyStringSource : TitledViewModel
{
    public EmptyStringSource(string id, Func<string> titleGetter)
        : base(id, titleGetter)
    {
    }
}
