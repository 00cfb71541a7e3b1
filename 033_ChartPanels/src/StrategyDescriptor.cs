/*
 * Describes a strategy class so it can be listed and created. The constructor reads the type's
 * display name, description and feature id attribute. It classifies the type as an ATM or Chart
 * strategy by its base class. It also compiles a factory from the type's parameterless
 * constructor, and CreateStrategy invokes that factory for each new instance.
 */
using OBVENO.Strategies;
using BRARIVIA.Platform.Settings.Strategies;
using System;
using Utils.Common;
using Utils.Common.Attributes;

internal sealed class StrategyDescriptor : IDescribedItem
{
	private readonly Func<IStrategy> _factory;
	private StrategyTypes _type;
	private readonly string _name;
	private readonly string _description;
	private readonly string _featureId;
	private readonly Type _sourceType;
	private bool _isCustom;

	public StrategyDescriptor(Type type)
	{
		if (type == null)
			throw new ArgumentNullException(nameof(type));


		_sourceType = type;
		_name = type.GetDisplayName();
		_description = type.GetDescription();
		_featureId = type.GetAttribute<BRARIVIA.Attributes.FeatureIdAttribute>()?.Id;

		// Kind keeps its default value unless the type derives from one of these two bases. The
		// Chart check runs last.
		if (Type.IsSubclassOf(typeof(OBVENO.Strategies.ATM.ATMStrategy)))
			SetKind(StrategyTypes.ATM);

		if (Type.IsSubclassOf(typeof(OBVENO.Strategies.Chart.ChartStrategy)))
			SetKind(StrategyTypes.Chart);

		_factory = GetConstructor(type);
	}

	public StrategyTypes GetKind()
	{
		return _type;
	}

	public void SetKind(StrategyTypes type)
	{
		_type = type;
	}

	public string Name => _name;

	public string Description => _description;

	public string GetSourceLabel()
	{
		return _featureId;
	}

	public Type Type => _sourceType;

	public bool IsCustom
	{
		get => _isCustom;
		set => _isCustom = value;
	}

	public T CreateStrategy<T>() where T : IStrategy
		=> (T)_factory();

	private Func<IStrategy> GetConstructor(Type type)
	{
		var ctor = type.GetConstructor(Type.EmptyTypes);
		// Only a public parameterless instance constructor is accepted; without one, building the
		// descriptor fails.
		if (ctor == null)
			throw new ArgumentException($"Type {type.FullName} is not support empty-parameters constructor.");

		// The factory is compiled once, so each CreateStrategy call is a plain delegate call
		// rather than a reflection invoke.
		var expr = System.Linq.Expressions.Expression.New(ctor);
		return System.Linq.Expressions.Expression.Lambda<Func<IStrategy>>(expr).Compile();
	}
}
