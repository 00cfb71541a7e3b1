/*
 * Resolves and creates indicators by full type name through a descriptor store, and turns
 * indicators back into names through the serializer base. ResolveType tries the exact name first,
 * then the name with one indicator namespace swapped for the other. It throws if neither form is
 * found. Change handlers are kept in a multicast delegate that callers add to or remove from.
 */
using System;
using System.Collections.Generic;
using OBVENO.Indicators;
using OBVENO.Strategies;
using Utils.Common.Serialization;

internal sealed class IndicatorSerializationBinder : IndicatorSerializerBase, IIndicatorFactory
{
    private readonly DataUpdater _strategyInfos;

    private Action _changed;

    public IndicatorSerializationBinder(DataUpdater strategyInfos, ISerializer serializer) :
        base(serializer)
    {
        _strategyInfos = strategyInfos ?? throw new ArgumentNullException(nameof(strategyInfos));
    }

    private IndicatorDescriptor LookupStrategyInfo(string fullName, string originClass, string lowerClass)
    {
        // Replace swaps every occurrence of originClass in the name, not just the namespace
        // prefix.
        var fullName1 = fullName.Replace(originClass, lowerClass);
        return _strategyInfos.FindItem(fullName1);
    }

    public IEnumerable<IndicatorDescriptor> GetTypeInfos() => _strategyInfos.GetItems();

    public void AddChangeHandler(Action action)
    {
        _changed += action;
    }

    public void RemoveChangeHandler(Action action)
    {
        _changed -= action;
    }

    #region IIndicatorFactory

    public Indicator CreateIndicator(string name, IIndicatorDataProvider dataProvider)
    {
        var indicator = CreateIndicator2(name, dataProvider);

        // Only a created indicator is traced; a null result is returned without tracing.
        if (indicator != null)
            TraceExtensions.TraceIndicator(indicator, dataProvider);

        return indicator;
    }

    public string GetIndicatorName(Indicator indicator) => SerializeIndicator(indicator);

    #endregion

    #region Overrides of IndicatorSerializerBase

    protected override Type ResolveType(string typeFullName)
    {
        // The exact name is tried first, then Technical rewritten to Other, then Other rewritten
        // to Technical, so either namespace resolves a moved indicator.
        var info = _strategyInfos.FindItem(typeFullName) ??
            LookupStrategyInfo(typeFullName, "OBVENO.Indicators.Technical", "OBVENO.Indicators.Other") ??
            LookupStrategyInfo(typeFullName, "OBVENO.Indicators.Other", "OBVENO.Indicators.Technical");

        if (info == null)
            throw new InvalidOperationException($"Индикатор {typeFullName} не найден");

        return info.Type;
    }

    #endregion
}
