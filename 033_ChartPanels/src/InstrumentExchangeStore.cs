/*
 * Stores the exchange chosen for each contract code in a lookup and pushes it onto the loaded
 * history instruments. Add and Update both store the binding, then set Exchange on every
 * instrument whose contract key matches its code. GetAll lists one binding per distinct contract
 * key, using a stored binding where there is one. Connect applies these bindings to all
 * instruments and resolves an exchange from the catalog for any instrument still left without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm.Native;

internal sealed class InstrumentExchangeStore : IInstrumentExchangeRepository, IRepository<InstrumentExchange, string>
{
    private readonly ILookupMarker _items;
    private readonly IExchangeCatalog _exchangeInstrumentProvider;
    private readonly HistoryMarketDataSource _instrumentProvider;

    public InstrumentExchangeStore(
        ILookupMarker items,
        IExchangeCatalog exchangeInstrumentProvider,
        HistoryMarketDataSource instrumentProvider)
    {
        _items = items ?? throw new ArgumentNullException(nameof(items));
        _exchangeInstrumentProvider = exchangeInstrumentProvider ?? throw new ArgumentNullException(nameof(exchangeInstrumentProvider));
        _instrumentProvider = instrumentProvider ?? throw new ArgumentNullException(nameof(instrumentProvider));
    }

    private void ChangeInstrumentInitedExchange(InstrumentExchange ie)
    {
        // Each instrument with the same contract key gets the same exchange object, not a copy.
        _instrumentProvider.Instruments
            .Where(y => y.ContractKey() == ie.Code)
            .ForEach(y => y.Exchange = ie.Exchange);
    }

    #region IRepository

    public InstrumentExchange GetExchangeByCode(string code)
    {
        if (code == null)
            throw new ArgumentNullException(nameof(code));

        // Returns null when no binding is stored for the code.
        return ((IKeyedLookup<string, InstrumentExchange>)_items).TryGetValue(code, out var item) ? item : null;
    }

    public IEnumerable<InstrumentExchange> GetAll()
    {
        // DistinctBy keeps one instrument per contract key. If no binding is stored for it, a new
        // binding is made from that instrument's current exchange, cloned when present, so the
        // result can hold a null Exchange.
        return _instrumentProvider.Instruments
            .DistinctBy(x => x.ContractKey())
            .Select(y =>
                ((IKeyedLookup<string, InstrumentExchange>)_items).TryGetValue(y.ContractKey(), out var item)
                    ? item
                    : new InstrumentExchange { Code = y.ContractKey(), Exchange = y.Exchange?.Clone() })
            .ToArray();
    }

    public void AddExchange(InstrumentExchange item)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));

        ((IItemCollection<InstrumentExchange>)_items).AddItem(item);
        ChangeInstrumentInitedExchange(item);
    }

    public void UpdateExchange(InstrumentExchange item)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));

        ((IItemCollection<InstrumentExchange>)_items).AddItem(item);
        ChangeInstrumentInitedExchange(item);
    }

    public void Delete(InstrumentExchange item)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));

        ((IItemCollection<InstrumentExchange>)_items).RemoveItem(item);
    }

    public void Connect()
    {
        // The codes from GetAll are distinct contract keys, so ToDictionary does not meet
        // duplicate keys.
        var bindings = GetAll()
            .ToDictionary(x => x.Code, x => x.Exchange);

        foreach (var instrument in _instrumentProvider.Instruments)
        {
            if (bindings.TryGetValue(instrument.ContractKey(), out var exchange))
                instrument.Exchange = exchange;
            // This also covers a binding whose Exchange is null. The catalog resolves the exchange
            // from the instrument's class and its contract's exchange code.
            if (instrument.Exchange == null)
                instrument.Exchange = _exchangeInstrumentProvider.ResolveExchange(instrument.Class, instrument.GetContract().Instrument.ExchangeCode);
        }
    }

    InstrumentExchange IRepository<InstrumentExchange, string>.Get(string code) => GetExchangeByCode(code);

    void IRepository<InstrumentExchange, string>.Add(InstrumentExchange item) => AddExchange(item);

    void IRepository<InstrumentExchange, string>.Update(InstrumentExchange item) => UpdateExchange(item);

    #endregion
}
