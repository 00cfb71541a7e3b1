/*
 * Discovers strategy types and caches them as StrategyDescriptor items, each recording whether its
 * type is custom. Before loading, it scans the assembly that defines IStrategy, located through
 * that assembly's file path. After loading, it calls TraceTapeStatistics on itself.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using OBVENO.Strategies;
using BRARIVIA.Core.Server;

internal sealed class StrategyLoader : FileBackedCache<StrategyDescriptor, IStrategy>, ContractWatcher, IAsyncItemSource<StrategyDescriptor>, IItemSource<StrategyDescriptor>
{
    public StrategyLoader(string path, IAccountInfoProvider accountInfoProvider)
        : base(path, accountInfoProvider)
    {
        base.LoggerName = EmbeddedStringLoader.Lookup(1805345885);
    }

    protected override StrategyDescriptor CreateItem(Type type, bool isCustom)
    {
        return new StrategyDescriptor(type)
        {
            IsCustom = isCustom
        };
    }

    protected override void BeforeLoad(ICollection<Exception> errors)
    {
        Assembly assembly = typeof(IStrategy).Assembly;
        LoadTypes(assembly.Location, assembly, false);
    }

    protected override void AfterLoad()
    {
        // The base AfterLoad runs first, so tracing happens after the base class finishes its own
        // work.
        base.AfterLoad();
        TraceExtensions.TraceTapeStatistics(this);
    }
}
