/*
 * Dialog list of Exchange items built on DialogItemViewModelBase. Creating, editing and cloning an
 * exchange each go through ConfirmItem with their own title. System exchanges cannot be deleted.
 * Clone gets an exchange from the lookup for the selected item and, once confirmed, adds it to the
 * list and passes it to Update.
 */
using System;
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;

internal sealed class ExchangeEditViewModel : 
    DialogItemViewModelBase<Exchange, ExchangeEditViewModel2, ChartPanels.DialogHostView3>
{
    private readonly IExchangeLookup _connectorsManager;
    private readonly ICommand _cloneCommand;
    /// <summary>
    /// The base constructor is called with d before the null check below runs.
    /// </summary>
    public ExchangeEditViewModel(IExchangeLookup d) : base(d)
    {
        if (d == null)
        {
            throw new ArgumentNullException(nameof(d));
        }

        _connectorsManager = d;
        _cloneCommand = new DelegateCommand(Clone, () => SelectedItem != null);
    }

    protected override DialogResult<Exchange> GetNewItem()
    {
        // A new exchange starts with Country preset to "Global/24h" before the confirm dialog
        // shows it.
        var item = new Exchange
        {
            Country = "Global/24h"
        };

        // The item is returned whether or not it was confirmed; IsOk holds ConfirmItem's result.
        return new DialogResult<Exchange>()
        {
            IsOk = ConfirmItem(true, Strings.NewExchange, item),
            Result = item
        };
    }

    protected override bool IsEditAllowed(Exchange d)
    {
        return ConfirmItem(false, Strings.EditExchange, d);
    }

    protected override bool CanDelete()
    {
        // Deleting needs the base conditions and a selected item whose IsSystemExchange is false.
        return base.CanDelete() &&
               SelectedItem.IsSystemExchange == false;
    }

    public ICommand CloneCommand => _cloneCommand;

    private void Clone()
    {
        var item = _connectorsManager.FindExchange(SelectedItem);

        // If the confirm dialog is declined, nothing is added and Update is not called.
        if (!ConfirmItem(true, Strings.CloneExchange, item))
        {
            return;
        }

        ItemsSource.Add(item);
        _connectorsManager.Update(item);
    }
}
