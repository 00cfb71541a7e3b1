/*
 * Creates and edits InstrumentExchange items through the repository-backed dialog base. Both paths
 * go through ConfirmItem: true with a new-item title for creation, false with an edit title for
 * changes.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;

internal sealed class InstrumentExchangeEditor2 : DialogItemViewModelBase<InstrumentExchange, InstrumentExchangeEditor, ChartPanels.IEditorTemplate>
{
    public InstrumentExchangeEditor2(IInstrumentExchangeRepository repository) : base(repository)
    {
    }

    protected override DialogResult<InstrumentExchange> GetNewItem()
    {
        var instrumentExchange = new InstrumentExchange();
        // Result carries the new exchange even when the dialog is cancelled, so callers must check
        // IsOk before using it.
        return new DialogResult<InstrumentExchange>
        {
            IsOk = ConfirmItem(true, Strings.NewInstrumentExchange, instrumentExchange),
            Result = instrumentExchange
        };
    }

    protected override bool IsEditAllowed(InstrumentExchange model)
    {
        return ConfirmItem(false, Strings.EditInstrumentExchange, model);
    }
}
