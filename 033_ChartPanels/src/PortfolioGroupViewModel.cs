/*
 * Editable view model for one portfolio group that exposes the model's account id, parent account
 * id and ratio as properties and writes them back on demand. OnModelChanged loads the properties
 * from a model. CopyToModel and CreateItem push edits back into that same model instance. The
 * delete command comes from the owning edit context and is exposed unchanged.
 */
using System;
using DevExpress.Mvvm;

internal sealed class PortfolioGroupViewModel : ItemFactoryBase<OBVENO.DataFeedsCore.PortfolioGroup>
{
    private string accountId;

    private string parentAccountId;

    private int ratio;

    private readonly IDelegateCommand deleteCommand;

    public string AccountId
    {
        get
        {
            string result = accountId;
            return result;
        }
        set
        {
            SetProperty(ref accountId, value, "AccountId");
        }
    }

    public string ParentAccountId
    {
        get
        {
            string result = parentAccountId;
            return result;
        }
        set
        {
            SetProperty(ref parentAccountId, value, "ParentAccountId");
        }
    }

    public int Ratio
    {
        get
        {
            int result = ratio;
            return result;
        }
        set
        {
            SetProperty(ref ratio, value, "Ratio");
        }
    }

    /// <summary>
    /// Both arguments are required; the delete command is captured once here, not looked up again
    /// later.
    /// </summary>
    public PortfolioGroupViewModel(PortfolioEditViewModel context, OBVENO.DataFeedsCore.PortfolioGroup model)
    {
        if (context == null)
        {
            throw new ArgumentNullException("context");
        }
        if (model == null)
        {
            throw new ArgumentNullException("model");
        }
        base.Model = model;
        deleteCommand = context.DeleteCommand;
    }

    public void CopyToModel()
    {
        base.Model.AccountId = AccountId;
        base.Model.Ratio = Ratio;
        base.Model.ParentAccountId = ParentAccountId;
    }

    protected override void OnModelChanged(OBVENO.DataFeedsCore.PortfolioGroup model)
    {
        AccountId = model.AccountId;
        // Ratio is held as an int here, so the model's value is cast on load.
        Ratio = (int)model.Ratio;
        ParentAccountId = model.ParentAccountId;
    }

    /// <summary>
    /// Returns the existing model after copying the edits into it, not a new object.
    /// </summary>
    public override OBVENO.DataFeedsCore.PortfolioGroup CreateItem()
    {
        CopyToModel();
        return base.Model;
    }

    public IDelegateCommand DeleteCommand
    {
        get
        {
            IDelegateCommand result = deleteCommand;
            return result;
        }
    }
}
