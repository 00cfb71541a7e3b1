/*
 * Wraps a sequence of ContractKey values as one object with value-style equality, hashing, copying
 * and a text form. Two instances are equal when they have the same runtime type and their items
 * fields are equal under the sequence object's own Equals. Equality therefore depends on which
 * collection instance is passed in, not on the keys it yields. SetItems replaces the wrapped
 * sequence after construction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class ItemSequence : IEquatable<ItemSequence>
{
	public ItemSequence(IEnumerable<ContractKey> items)
	{
		this.items = items;
	}

	protected ItemSequence(ItemSequence original)
	{
		items = original.items;
	}

	protected Type EqualityContract
	{
		get
		{
			return typeof(ItemSequence);
		}
	}

	public IEnumerable<ContractKey> GetItems()
	{
		return items;
	}

	public void SetItems(IEnumerable<ContractKey> items)
	{
		this.items = items;
	}

	public override string ToString()
	{
		StringBuilder builder = new StringBuilder(EmbeddedStringLoader.Lookup(1805324642));
		builder.Append(EmbeddedStringLoader.Lookup(1805328745));
		if (PrintMembers(builder))
		{
			builder.Append(' ');
		}
		builder.Append('}');
		return builder.ToString();
	}

	protected bool PrintMembers(StringBuilder builder)
	{
		// Throws InsufficientExecutionStackException when stack space runs low, which stops deep
		// recursion when nested values print themselves.
		RuntimeHelpers.EnsureSufficientExecutionStack();
		builder.Append(EmbeddedStringLoader.Lookup(1805324670));
		builder.Append((object)GetItems());
		return true;
	}

	public static bool operator !=(ItemSequence? left, ItemSequence? right)
	{
		return !(left == right);
	}

	public static bool operator ==(ItemSequence? left, ItemSequence? right)
	{
		if ((object?)left == right)
		{
			return true;
		}
		if ((object?)left == null)
		{
			return false;
		}
		// Reached only when left is non-null and not the same reference as right; Equals then
		// returns false for a null right.
		return left.Equals(right);
	}

	public override int GetHashCode()
	{
		return EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<IEnumerable<ContractKey>>.Default.GetHashCode(items);
	}

	public override bool Equals(object? obj)
	{
		return Equals(obj as ItemSequence);
	}

	public bool Equals(ItemSequence? other)
	{
		if ((object)this == other)
		{
			return true;
		}
		return (object?)other != null && EqualityContract == other.EqualityContract && EqualityComparer<IEnumerable<ContractKey>>.Default.Equals(items, other.items);
	}

	public ItemSequence Clone()
	{
		// Copies only the items reference, so the clone and the original wrap the same sequence.
		return new ItemSequence(this);
	}

	public void Deconstruct(out IEnumerable<ContractKey> items)
	{
		items = GetItems();
	}

	private IEnumerable<ContractKey> items;
}
