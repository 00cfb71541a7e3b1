/*
 * A list item view model that mirrors an IATMStrategy's name, display title, position, state and
 * activation flag as bindable properties. Assigning Strategy copies those values at once and
 * subscribes to the strategy's PropertyChanged event. Each later change of a mirrored property is
 * read from the strategy and applied to the matching property here through GuiAsync. Replacing or
 * clearing the strategy unsubscribes from the previous one, so only the current strategy drives
 * the item.
 */
using OBVENO.Strategies;
using OBVENO.Strategies.ATM;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;

namespace ChartPanels;

internal sealed class StrategyItemViewModel : ListItemViewModelBase
{
	public StrategyItemViewModel() : base(EditorMode.Default)
	{
	}

	private string name;

	private IATMStrategy strategy;

	private decimal currentPosition;

	private StrategyStates state;

	private bool isActivated;

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			SetProperty(ref name, value, "Name");
		}
	}

	public decimal CurrentPosition
	{
		get
		{
			return currentPosition;
		}
		set
		{
			SetProperty(ref currentPosition, value, "CurrentPosition");
		}
	}

	public StrategyStates State
	{
		get
		{
			return state;
		}
		set
		{
			SetProperty(ref state, value, "State");
		}
	}

	public bool IsActivated
	{
		get
		{
			return isActivated;
		}
		set
		{
			SetProperty(ref isActivated, value, "IsActivated");
		}
	}

	public IATMStrategy Strategy
	{
		get
		{
			return strategy;
		}
		set
		{
			// Reassigning the same instance does nothing: there is no resubscription and no
			// Strategy notification.
			if (strategy == value)
			{
				return;
			}
			if (strategy != null)
			{
				strategy.PropertyChanged -= OnStrategyOnPropertyChanged;
			}
			strategy = value;
			if (strategy != null)
			{
				strategy.PropertyChanged += OnStrategyOnPropertyChanged;
			}
			// Clearing to null keeps the previously copied values; only the subscription and
			// Strategy change.
			if (value != null)
			{
				Name = value.Name;
				base.Title = value.DisplayName;
				CurrentPosition = value.CurrentPosition;
				State = value.State;
				IsActivated = value.IsActivated;
			}
			RaisePropertyChanged("Strategy");
		}
	}

	private void OnStrategyOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// Reads from the sender rather than the field, so the value comes from the object that
		// raised the event.
		IATMStrategy strategy = (IATMStrategy)sender;
		// Property names not listed below are ignored.
		switch (e.PropertyName)
		{
		case "Name":
			// Each value is read now, when the event fires, and passed to a delegate that GuiAsync
			// uses to set the property.
			this.GuiAsync(delegate(string v)
			{
				Name = v;
			}, strategy.Name);
			break;
		case "DisplayName":
			this.GuiAsync(delegate(string v)
			{
				// DisplayName maps to the base Title, not to a property of this class.
				base.Title = v;
			}, strategy.DisplayName);
			break;
		case "CurrentPosition":
			this.GuiAsync(delegate(decimal v)
			{
				CurrentPosition = v;
			}, strategy.CurrentPosition);
			break;
		case "State":
			this.GuiAsync(delegate(StrategyStates v)
			{
				State = v;
			}, strategy.State);
			break;
		case "IsActivated":
			this.GuiAsync(delegate(bool v)
			{
				IsActivated = v;
			}, strategy.IsActivated);
			break;
		}
	}
}
