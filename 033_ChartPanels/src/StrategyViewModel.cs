/*
 * Base view model for one strategy. Subclasses supply the lifecycle operations. This part maps the
 * strategy model onto bindable properties and turns the current state into a single stop-or-start
 * action. ApplyModel rebuilds the reflected parameter map first and only then formats Parameters
 * from it, so that order must be kept.
 */
#pragma warning disable CS1591
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Utils.Common;

using OBVENO.Strategies;

using BRARIVIA.Platform.Settings.Strategies;

[ClassFeature]
internal abstract partial class StrategyViewModel : EditableViewModel<IStrategy>
{
	public abstract bool IsStarted {get;}

	public abstract bool CanPause();
	public abstract void Pause();

	public abstract bool CanStart();
	public abstract void Start();
	
	public abstract bool CanStop();
	public abstract void Stop();

	public abstract bool CanReset();
	public abstract void Reset();

	public abstract void Delete();

	/// <summary>
	/// Свойства экземпляра стратегии
	/// </summary>
	private IDictionary<string, PropertyInfo>? StrategyProperties;

	private readonly StrategyTypes type;

	protected StrategyViewModel(
		StrategyTypes type) => this.type = type;
		
	public StrategyTypes Type => type;
	
	protected override void ApplyModel(IStrategy? value)
	{
		// Parameters are reflected from the runtime type and keyed by name, so only properties
		// marked with the parameter attribute are listed; a null value leaves them null.
		this.StrategyProperties = value?.GetType().GetProperties()
						.Where(x => x.GetCustomAttribute<BRARIVIA.Attributes.ParameterAttribute>() != null)
						.ToDictionary(
							x => x.Name,
							x => x);

		this.Name = value?.Name;
		// With no model, the numeric fields reset to 0 and the state goes to its zero enum value.
		this.ActualState = value?.State ?? 0;
		this.CurrentPosition = value?.CurrentPosition ?? 0;
		this.AveragePrice = value?.AveragePrice ?? 0;
		this.OpenPnL = value?.OpenPnL ?? 0;
		this.ClosedPnL = value?.ClosedPnL ?? 0;
		this.Parameters = GetParameters(value);
	}

	/// <summary>
	/// Builds one line per marked property as display name, colon and current value, joined by
	/// newlines; a property shown as Period holding 14 yields "Period: 14". Returns null when no
	/// map was built.
	/// </summary>
	private string? GetParameters(IStrategy? value) => 
		 StrategyProperties?.Select(
									_=> $"{_.Value.GetDisplayName()}: {_.Value.GetValue(value)}")
									.Join(Environment.NewLine);

	
	private bool CanStopStart()
	{
		if(this.ActualState == StrategyStates.Running)
			return this.CanStop();
		else
			return this.CanStart();
	}
	
	[MethodOptions(Category = "CanStopStart")]
	private void StopStart()
	{
		if(this.ActualState == StrategyStates.Running)
			this.Stop();
		else
			this.Start();
	}
}
