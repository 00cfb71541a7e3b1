/*
 * Backs a portfolio dialog whose OK command commits only when the object passes validation;
 * otherwise it sets Cancel on the event args passed in.
 */
using System.ComponentModel;
using System.Windows;
using OBVENO.DataFeedsCore;
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Docking.ViewModels;

internal sealed class PortfolioDialogViewModel : TradeViewModelBase, IWithDefaultDialogSize
{
    /// <summary>
    /// Reported through IWithDefaultDialogSize as 350 by 300.
    /// </summary>
    private readonly Size defaultDialogSize = new Size(350, 300);

    [Browsable(false)]
    public Size DefaultDialogSize 
    { 
        get { return this.defaultDialogSize; } 
    }

    private readonly IDelegateCommand okCommand;
    [Browsable(false)]
    public IDelegateCommand OkCommand
    {
        get { return this.okCommand; }
    }

    public PortfolioDialogViewModel(IPortfolioRepository portfolios, ISecurityRepository securities)
        : base(((IItemCollection<Portfolio>)portfolios).Items, securities.GetSecurities())
    {
        // The same check both enables the command and runs again on execution.
        this.okCommand = new DelegateCommand<CancelEventArgs>(this.OnOkCommand, this.CanOkCommand);
    }
    private bool CanOkCommand(CancelEventArgs args)
    {
        return ValidationExtensions2.IsValidObject(this, true);
    }
    private void OnOkCommand(CancelEventArgs args)
    {
        if (!ValidationExtensions2.IsValidObject(this, true))
        {
            // Model stays untouched when validation fails.
            args.Cancel = true;
            return;
        }
        this.CopyTo(this.Model);
    }
}
