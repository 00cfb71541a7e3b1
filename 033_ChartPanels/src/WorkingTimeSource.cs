/// <summary>
/// Persistent store of WorkingTime entries. It sets its logger name, installs a retain filter based
/// on the Exchange field, and keys each entry by the WorkingTime object itself.
/// </summary>
[System.Runtime.InteropServices.Guid("BB23EDA7-0FDB-4760-BD9B-1CA11B7A3E97")]
internal sealed class WorkingTimeSource : PersistentStore<OBVENO.DataFeedsCore.WorkingTime>, IItemMarker, IItemCollection<OBVENO.DataFeedsCore.WorkingTime>, IDataFeedBase, Utils.Common.Logging.ILoggerSource
{
    public WorkingTimeSource(IEntityResolver resolver) : base(resolver, 1)
    {
        base.LoggerName = EmbeddedStringLoader.Lookup(1805342787);
        // The predicate is true only for working times whose Exchange is null, empty or
        // whitespace.
        SetRetainFilter(workingTime => Utils.Common.StringExtensions.IsNullOrWhiteSpace(workingTime.Exchange));
    }

    protected override PersistentStore<OBVENO.DataFeedsCore.WorkingTime>.IEntryKey GetKey(OBVENO.DataFeedsCore.WorkingTime workingTime)
    {
        // The key wraps the whole WorkingTime instance, so entry identity follows SingleKey's
        // comparison of that object.
        return new PersistentStore<OBVENO.DataFeedsCore.WorkingTime>.SingleKey<OBVENO.DataFeedsCore.WorkingTime>(workingTime);
    }
}
