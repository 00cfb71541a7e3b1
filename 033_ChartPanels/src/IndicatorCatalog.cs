/*
 * Builds the catalog of indicator types by turning each discovered type into a descriptor with its
 * display name, description, group, alias and custom flag. BeforeLoad adds the two built-in
 * indicator assemblies from the folder holding the Indicator assembly, and AfterLoad traces chart
 * statistics after the base work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OBVENO.Indicators;
using Utils.Common;
using Utils.Common.Attributes;
using BRARIVIA.Attributes;
using BRARIVIA.Core.Server;

internal sealed class IndicatorCatalog :
	FileBackedCache<IndicatorDescriptor, Indicator>, DataUpdater, IAsyncItemSource<IndicatorDescriptor>, IItemSource<IndicatorDescriptor>
{
	public IndicatorCatalog(string customIndicatorsFolder, IAccountInfoProvider accountProvider)
		: base(customIndicatorsFolder, accountProvider)
	{
		LoggerName = "LocalIndicatorsProvider";
	}

	protected override IndicatorDescriptor CreateItem(Type type, bool isCustom)
	{
		var name = type.GetDisplayName();
		var description = type.GetDescription();
		var featureIdAttribute = type.GetAttribute<FeatureIdAttribute>();
		var info = new IndicatorDescriptor();
		// The group is the type's assembly-qualified name, so types with the same simple name in
		// different assemblies get different groups.
		info.SetGroup(type.AssemblyQualifiedName);
		info.Name = name;
		info.Description = description;
		// A type without FeatureIdAttribute passes a null alias.
		info.SetAlias(featureIdAttribute?.Id);
		info.Type = type;
		info.IsCustom = isCustom;
		return info;
	}

	protected override void BeforeLoad(ICollection<Exception> exceptions)
	{
		var folder = Path.GetDirectoryName(typeof(Indicator).Assembly.Location);
		// Both built-in assemblies load as non-custom; only the last flag differs between the two
		// calls.
		LoadDirectory(folder, "OBVENO.Indicators.Technical.dll", false, false, exceptions);
		LoadDirectory(folder, "OBVENO.Indicators.Other.dll", false, true, exceptions);
	}

	protected override void AfterLoad()
	{
		base.AfterLoad();
		this.TraceChartStatistics();
	}
}
