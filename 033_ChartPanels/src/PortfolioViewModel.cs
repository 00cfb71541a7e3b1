/*
 * Wraps a Portfolio model and copies its AccountID into a bindable property.
 */
using System;
using OBVENO.DataFeedsCore;

internal sealed class PortfolioViewModel : ModelViewModelBase<Portfolio>
{
    private string _accountID;

    public PortfolioViewModel(Portfolio model)
    {
        Model = model;
    }

    public string AccountID
    {
        get => this._accountID;
        set => this.SetProperty(ref this._accountID, value);
    }

    /// <summary>
    /// Null is rejected before Model is replaced. OnModelChanged is called explicitly here, but the
    /// constructor only assigns Model.
    /// </summary>
    public void SetPortfolio(Portfolio val)
    {
        if (val == null) throw new ArgumentNullException(nameof(val));

        Model = val;
        OnModelChanged(val);
    }

    protected override void OnModelChanged(Portfolio model)
    {
        AccountID = model.AccountID;
    }
}
