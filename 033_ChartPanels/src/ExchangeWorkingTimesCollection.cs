using System.Linq;
using System.Runtime.InteropServices;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

[Guid("C9F0FDD9-5F4F-4A86-8D3E-AF0683D43349")]
sealed class ExchangeWorkingTimesCollection : RunningMaxTracker<string, Exchange>, IExchangeCatalog, IKeyedLookup<string, Exchange>, IItemCollection<Exchange>, IDataFeedBase, ILoggerSource
{
    private readonly IDataStorage _dataStorage;

    public ExchangeWorkingTimesCollection(IEntityResolver resolver, IDataStorage dataStorage) : base(resolver, 1)
    {
        _dataStorage = dataStorage;
        LoggerName = "Exchange Service";

        var workingTimes = this.GetPropertyMapping(_ => _.WorkingTimes);
        // Each exchange gets only the working times whose Exchange equals its Code, sorted by
        // StartDay into a new list; an exchange with none gets an empty list.
        workingTimes.From<IItemMarker>((x, source) => ((IItemCollection<WorkingTime>)source).Items.Where(y => y.Exchange == x.Code).OrderBy(y => y.StartDay).ToList());
    }

    /// <summary>
    /// The exchange of an instrument that has no stored binding: the one whose exchange code is the
    /// instrument's exchange alias, else the one whose code is the instrument's class; null when none.
    /// </summary>
    public Exchange ResolveExchange(string instrumentClass, string exchangeCode)
    {
        return Items.FirstOrDefault(x => x.ExchangeCode == exchangeCode)
            ?? Items.FirstOrDefault(x => x.Code == instrumentClass);
    }
}
