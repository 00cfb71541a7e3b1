/*
 * Edits an InstrumentExchange through two required fields, the instrument code and the exchange
 * code, and offers a list of exchanges loaded once from the lookup at construction. OnModelChanged
 * copies the model's codes into the editor. Save writes them back and resolves the Exchange object
 * by matching its code against that list. CreateItem builds a new item from the same fields, and
 * both closing hooks do nothing.
 */
using System;
using OBVENO.DataFeedsCore;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Tools;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

internal sealed class InstrumentExchangeEditor : EditViewModelBase<InstrumentExchange>
{
    private string code;
    private string exchangeCode;
    private ObservableCollection<Exchange> exchangesSource;

    public InstrumentExchangeEditor(IExchangeLookup exchangeManager)
    {
        // The lookup is required because the exchange list is filled from it right away.
        if (exchangeManager == null)
        {
            throw new ArgumentNullException("exchangeManager");
        }
        // This is a snapshot of the lookup at construction time; later changes to the lookup are
        // not reflected.
        ExchangesSource = new ObservableCollection<Exchange>(exchangeManager.GetAll());
    }

    [Display(ResourceType = typeof(Strings), Name = "Instrument", GroupName = "Common")]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "RequiredErrorMessage")]
    public string Code
    {
        get { return code; }
        set { SetProperty(ref code, value, "Code"); }
    }

    [Display(ResourceType = typeof(Strings), Name = "Exchange", GroupName = "Common")]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "RequiredErrorMessage")]
    public string ExchangeCode
    {
        get { return exchangeCode; }
        set { SetProperty(ref exchangeCode, value, "ExchangeCode"); }
    }

    [Browsable(false)]
    public ObservableCollection<Exchange> ExchangesSource
    {
        get { return exchangesSource; }
        set { SetProperty(ref exchangesSource, value, "ExchangesSource"); }
    }

    public override void Save()
    {
        Model.ExchangeCode = ExchangeCode;
        // If no exchange in the list has a matching code, FirstOrDefault yields null and the
        // model's Exchange becomes null.
        Model.Exchange = ExchangesSource.FirstOrDefault(exchange => exchange.Code == ExchangeCode);
        Model.Code = Code;
    }

    protected override void OnModelChanged(InstrumentExchange value)
    {
        Code = value.Code;
        ExchangeCode = value.ExchangeCode;
    }

    protected override void OnNewClosing(CancelEventArgs e)
    {
    }

    protected override void OnExistingClosing(CancelEventArgs e)
    {
    }

    /// <summary>
    /// Only the two codes are set here; unlike Save, this does not resolve the Exchange object.
    /// </summary>
    public override InstrumentExchange CreateItem()
    {
        InstrumentExchange instrumentExchange = new InstrumentExchange();
        instrumentExchange.Code = Code;
        instrumentExchange.ExchangeCode = ExchangeCode;
        return instrumentExchange;
    }
}
