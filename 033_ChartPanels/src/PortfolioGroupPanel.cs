/*
 * Persistent store of PortfolioGroup entries, keyed by the pair of parent account id and account
 * id, so two groups with the same pair share one key.
 */
using System.Runtime.InteropServices;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

[Guid("62DF7EF3-0165-43D7-A781-9F869571121F")]
internal sealed class PortfolioGroupPanel : PersistentStore<PortfolioGroup>, IPortfolioGroupPanel, IItemCollection<PortfolioGroup>, IDataFeedBase, ILoggerSource
{
    public PortfolioGroupPanel(IEntityResolver resolver)
        : base(resolver, 1)
    {
        base.LoggerName = EmbeddedStringLoader.Lookup(1805344713);
    }

    protected override IEntryKey GetKey(PortfolioGroup group)
    {
        return new CompositeKey<string, string>(group.ParentAccountId, group.AccountId);
    }
}
