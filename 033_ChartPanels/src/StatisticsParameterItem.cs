/*
 * Holds the name, long, short and total figures and the type of one statistics parameter group for
 * display. ApplyModel copies them from the model, and each setter raises a change notification
 * only when the new value differs from the stored one.
 */
using System;
using System.Linq;
using OBVENO.DataFeedsCore.Statistics;
using global::BRARIVIA.Attributes;

[ClassFeature]
internal sealed class StatisticsParameterItem : EditableViewModel<IStatisticsParameterGroup>
{
	[FieldDescription]
	private string name;

	[FieldDescription]
	private decimal longValue;

	[FieldDescription]
	private decimal shortValue;

	[FieldDescription]
	private decimal total;

	[FieldDescription]
	private Type type;

	protected override void ApplyModel(IStatisticsParameterGroup group)
	{
		// A null group clears Name and Type to null and sets all three figures to zero.
		Name = group?.Name;
		Long = group?.Long ?? decimal.Zero;
		Short = group?.Short ?? decimal.Zero;
		Total = group?.Total ?? decimal.Zero;
		Type = group?.Type;
	}

	public string Name
	{
		get
		{
			return this.name;
		}
		set
		{
			if (!object.Equals(this.name, value))
			{
				this.name = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805332050));
			}
		}
	}

	public decimal Long
	{
		get
		{
			return this.longValue;
		}
		set
		{
			// Decimals compare by value, so setting 1.00 over 1.0 counts as equal: no notification
			// is raised and the stored value keeps its old scale.
			if (!object.Equals(this.longValue, value))
			{
				this.longValue = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805320688));
			}
		}
	}

	public decimal Short
	{
		get
		{
			return this.shortValue;
		}
		set
		{
			if (!object.Equals(this.shortValue, value))
			{
				this.shortValue = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805320676));
			}
		}
	}

	public decimal Total
	{
		get
		{
			return this.total;
		}
		set
		{
			if (!object.Equals(this.total, value))
			{
				this.total = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805257526));
			}
		}
	}

	public Type Type
	{
		get
		{
			return this.type;
		}
		set
		{
			if (!object.Equals(this.type, value))
			{
				this.type = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805321271));
			}
		}
	}
}
