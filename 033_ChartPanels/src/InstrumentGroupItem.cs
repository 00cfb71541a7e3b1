/*
 * Wraps an InstrumentGroup as a node in a checkable filter tree, taking its name and sort order
 * from the group and passing instrument subscription calls on to the subscriber given at
 * construction. Assigning a different group resets the node's children, and a definite check state
 * is pushed down to its filtered children.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.Native;
using BRARIVIA.Core.Models;
using global::BRARIVIA.Attributes;

internal sealed class InstrumentGroupItem : FilterNode, IEventSubscriber
{
	private readonly IEventSubscriber subscriber;
	private InstrumentGroup model;

	public InstrumentGroupItem(InstrumentGroup group, IEventSubscriber subscriber)
	{
		if (group == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805269806));
		}
		if (subscriber == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805269813));
		}
		this.subscriber = subscriber;
		// Assigned through the property so the child collection is created here as well, after the
		// subscriber is already stored.
		Model = group;
	}


	public override string Name
	{
		get
		{
			return this.model.Name;
		}
	}

	public InstrumentGroup Model
	{
		get
		{
			return this.model;
		}
		set
		{
			if (!ReferenceEquals(this.model, value))
			{
				this.model = value;
				// Only a new reference triggers this, so re-assigning the same group keeps the
				// current children.
				this.RebuildChildren();
			}
		}
	}

	public void Subscribe(IInstrumentItem item)
	{
		this.subscriber.Subscribe(item);
	}

	public void Unsubscribe(IInstrumentItem item)
	{
		this.subscriber.Unsubscribe(item);
	}

	private void RebuildChildren()
	{
		base.ChildsSource = new DXObservableCollection<FilterNode>();
	}

	protected override void UpdateParentChecked(bool? isChecked)
	{
		base.UpdateParentChecked(isChecked);
		if (!isChecked.HasValue)
		{
			// A null (mixed) state is left to the base call and not copied to the children.
			return;
		}
		foreach (FilterNode item in base.FilteredChildsSource)
		{
			item.IsChecked = isChecked;
		}
	}

	protected override int CompareNodes(FilterNode node)
	{
		InstrumentGroupItem other = node as InstrumentGroupItem;
		if (ReferenceEquals(this, other))
		{
			return 0;
		}
		if ((object)other == null)
		{
			// Any node that is not a group sorts before this one.
			return 1;
		}
		int? order = Model?.Order;
		if (order.HasValue)
		{
			int? otherOrder = other.Model.Order;
			if (otherOrder.HasValue)
			{
				// Ordered groups compare by number, e.g. Order 2 against 5 gives a negative
				// result; if either lacks an Order, both fall through to an invariant-culture name
				// comparison.
				return Nullable.Compare(Model?.Order, other.Model?.Order);
			}
		}
		return StringComparer.InvariantCulture.Compare(Name, other.Name);
	}
}
