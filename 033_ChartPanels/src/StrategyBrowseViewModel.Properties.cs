/*
 * Bindable state of one strategy row. Each property keeps its value in a backing field and raises
 * a property-change notification only when the new value differs, so bound views get no redundant
 * events. ApplyModel in the other part of this class fills these values from the strategy model.
 * ActualState also decides which action the shared stop/start command runs.
 */
#pragma warning disable CS1591
#nullable enable

using System.Collections.Generic;

using OBVENO.Strategies;

using DevExpress.Mvvm;

using OBVENO.DataFeedsCore;

internal abstract partial class StrategyViewModel : EditableViewModel<IStrategy>
{
	[FieldDescription] private OBVENO.Strategies.StrategyStates actualState;
	/// <summary>
	/// CanStopStart and StopStart compare this with Running, so a change here switches the command
	/// between stopping and starting.
	/// </summary>
	public OBVENO.Strategies.StrategyStates ActualState 
		{
			get => this.actualState;
			set
			{
				// The default equality comparer turns the setter into a no-op for an equal value,
				// so assigning the same state twice raises no notification; every setter below
				// follows this pattern.
				if(EqualityComparer<OBVENO.Strategies.StrategyStates>.Default.Equals(this.actualState, value))
					return;
				this.actualState = value;
				this.RaisePropertyChanged(nameof(ActualState));
			}
		}
	
	[FieldDescription] private string displayState;	
	public string DisplayState 
		{
			get => this.displayState;
			set
			{
				if(EqualityComparer<string>.Default.Equals(this.displayState, value))
					return;
				this.displayState = value;
				this.RaisePropertyChanged(nameof(DisplayState));
			}
		}
		
	[FieldDescription] private string name;
	public string Name 
		{
			get => this.name;
			set
			{
				if(EqualityComparer<string>.Default.Equals(this.name, value))
					return;
				this.name = value;
				this.RaisePropertyChanged(nameof(Name));
			}
		}
		
	[FieldDescription] private string accountId;
	public string AccountId 
		{
			get => this.accountId;
			set
			{
				if(EqualityComparer<string>.Default.Equals(this.accountId, value))
					return;
				this.accountId = value;
				this.RaisePropertyChanged(nameof(AccountId));
			}
		}

	[FieldDescription] private string instrument;
	public string Instrument 
		{
			get => this.instrument;
			set
			{
				if(EqualityComparer<string>.Default.Equals(this.instrument, value))
					return;
				this.instrument = value;
				this.RaisePropertyChanged(nameof(Instrument));
			}
		}
		
	[FieldDescription] private decimal currentPosition;
	public decimal CurrentPosition 
		{
			get => this.currentPosition;
			set
			{
				// Decimal equality compares numeric value, so assigning 1.00m over 1.0m counts as
				// equal and raises nothing.
				if(EqualityComparer<decimal>.Default.Equals(this.currentPosition, value))
					return;
				this.currentPosition = value;
				this.RaisePropertyChanged(nameof(CurrentPosition));
			}
		}
		
	[FieldDescription] private string parameters;
	public string Parameters 
		{
			get => this.parameters;
			set
			{
				if(EqualityComparer<string>.Default.Equals(this.parameters, value))
					return;
				this.parameters = value;
				this.RaisePropertyChanged(nameof(Parameters));
			}
		}
		
	[FieldDescription] private string displayStateDescription;
	public string DisplayStateDescription 
		{
			get => this.displayStateDescription;
			set
			{
				if(EqualityComparer<string>.Default.Equals(this.displayStateDescription, value))
					return;
				this.displayStateDescription = value;
				this.RaisePropertyChanged(nameof(DisplayStateDescription));
			}
		}
		
	[FieldDescription] private decimal averagePrice;
	public decimal AveragePrice 
		{
			get => this.averagePrice;
			set
			{
				if(EqualityComparer<decimal>.Default.Equals(this.averagePrice, value))
					return;
				this.averagePrice = value;
				this.RaisePropertyChanged(nameof(AveragePrice));
			}
		}
		
	[FieldDescription] private decimal openPnL;
	public decimal OpenPnL 
		{
			get => this.openPnL;
			set
			{
				if(EqualityComparer<decimal>.Default.Equals(this.openPnL, value))
					return;
				this.openPnL = value;
				this.RaisePropertyChanged(nameof(OpenPnL));
			}
		}
		
	[FieldDescription] private int isChanged;
	public int IsChanged 
		{
			get => this.isChanged;
			set
			{
				if(EqualityComparer<int>.Default.Equals(this.isChanged, value))
					return;
				this.isChanged = value;
				this.RaisePropertyChanged(nameof(IsChanged));
			}
		}
		
	[FieldDescription] private decimal closedPnL;
	public decimal ClosedPnL 
		{
			get => this.closedPnL;
			set
			{
				if(EqualityComparer<decimal>.Default.Equals(this.closedPnL, value))
					return;
				this.closedPnL = value;
				this.RaisePropertyChanged(nameof(ClosedPnL));
			}
		}
		
	[FieldDescription] private TPlusLimits? tPlusLimit;
	public TPlusLimits? TPlusLimit 
		{
			get => this.tPlusLimit;
			set
			{
				// The comparer for the nullable type treats two nulls as equal and treats null
				// against a value as a change, so clearing the limit notifies once.
				if(EqualityComparer<TPlusLimits?>.Default.Equals(this.tPlusLimit, value))
					return;
				this.tPlusLimit = value;
				this.RaisePropertyChanged(nameof(TPlusLimit));
			}
		}
		
	/// <summary>
	/// Backing field for the command; it stays null until StopStartCommand is first read.
	/// </summary>
	private DelegateCommand? stopStartCommand;
	/// <summary>
	/// The command is created on first access and then reused. CanStopStart gates execution, and
	/// the true argument lets WPF's command manager re-query it, so the button's enabled state
	/// follows later state changes.
	/// </summary>
	public DelegateCommand StopStartCommand
		=> this.stopStartCommand ??= new DelegateCommand(this.StopStart, this.CanStopStart, true);
}
