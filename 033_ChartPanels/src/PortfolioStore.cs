using System.Runtime.InteropServices;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common;
using Utils.Common.Logging;

[Guid("52F60202-CCB9-46A9-B5D1-9924D99057AF")]
internal sealed class PortfolioStore : RunningMaxTracker<string, Portfolio>, IPortfolioRepository, IKeyedLookup<string, Portfolio>,
    IItemCollection<Portfolio>, IDataFeedBase, ILoggerSource
{
    /// <summary> Data storage. </summary>
    private readonly IDataStorage DataStorage;

    /// <summary> Initializes a new instance of the <see cref="PortfolioStore" />
    /// class. </summary>
    /// <param name="resolver"> Entity resolver. </param>
    /// <param name="storage"> Data storage. </param>
    public PortfolioStore(IEntityResolver resolver,
        IDataStorage storage) : base(resolver, 1)
    {
        DataStorage = storage;
        LoggerName = nameof(PortfolioStore);

        // Sub-accounts are picked up only when their ParentAccountId equals the portfolio's
        // AccountID; matches are appended to the existing Accounts list.
        GetPropertyMapping(p => p.Accounts)
            .From<IPortfolioGroupPanel>((portfolio, panel) =>
                {
                    portfolio.Accounts.AddRange(((IItemCollection<PortfolioGroup>)panel).Items
                                                     .Where(item => item.ParentAccountId == portfolio.AccountID));
                });

        GetPropertyMapping(pd => pd.Currency)
            .ConvertTo((pd, vm) => vm is not null && (int)vm.Value >= 0 ? vm.Value.ToInvariantString() : null);
    }

    /// <summary>
    /// A portfolio a connector reports (new, changed or updated) is stored or replaced under its
    /// key; the portfolio itself holds no active flag to write.
    /// </summary>
    public void SetPortfolioActive(Portfolio portfolio, bool isActive) => AddItem(portfolio);

    public void RemovePortfolio(Portfolio portfolio) => RemoveItem(portfolio);
}
