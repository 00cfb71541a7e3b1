/*
 * Pairs a Contract with a sequence of SubscriptionPeriod values and gives the pair value-style
 * behaviour: equality, hashing, copying, deconstruction and a text form. Equals, GetHashCode and
 * the == and != operators all rest on the same three parts: the exact runtime type, the contract
 * and the lines sequence object. The contract can only be set by a constructor or an init
 * accessor, while SetLines can replace the lines at any time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using BRARIVIA.Core.Models;

internal sealed class ContractRecord : IEquatable<ContractRecord>
{
	public ContractRecord(Contract contract, IEnumerable<SubscriptionPeriod> lines)
	{
		this.contract = contract;
		this.lines = lines;
	}

	protected ContractRecord(ContractRecord original)
	{
		contract = original.contract;
		lines = original.lines;
	}

	protected Type EqualityContract
	{
		get
		{
			return typeof(ContractRecord);
		}
	}

	public Contract Contract
	{
		get
		{
			return contract;
		}
		init
		{
			contract = value;
		}
	}

	public IEnumerable<SubscriptionPeriod> GetLines()
	{
		return lines;
	}

	public void SetLines(IEnumerable<SubscriptionPeriod> lines)
	{
		this.lines = lines;
	}

	public override string ToString()
	{
		StringBuilder builder = new StringBuilder(EmbeddedStringLoader.Lookup(1805327202));
		builder.Append(EmbeddedStringLoader.Lookup(1805328745));
		// PrintMembers always returns true, so a space always comes before the closing brace.
		if (PrintMembers(builder))
		{
			builder.Append(' ');
		}
		builder.Append('}');
		return builder.ToString();
	}

	protected bool PrintMembers(StringBuilder builder)
	{
		RuntimeHelpers.EnsureSufficientExecutionStack();
		builder.Append(EmbeddedStringLoader.Lookup(1805326988));
		builder.Append((object)Contract);
		builder.Append(EmbeddedStringLoader.Lookup(1805327169));
		// Appends whatever ToString returns for the sequence object; the periods themselves are
		// not enumerated.
		builder.Append((object)GetLines());
		return true;
	}

	public static bool operator !=(ContractRecord? left, ContractRecord? right)
	{
		return !(left == right);
	}

	public static bool operator ==(ContractRecord? left, ContractRecord? right)
	{
		if ((object?)left == right)
		{
			return true;
		}
		if ((object?)left == null)
		{
			return false;
		}
		return left.Equals(right);
	}

	public override int GetHashCode()
	{
		return (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<Contract>.Default.GetHashCode(contract)) * -1521134295 + EqualityComparer<IEnumerable<SubscriptionPeriod>>.Default.GetHashCode(lines);
	}

	public override bool Equals(object? obj)
	{
		return Equals(obj as ContractRecord);
	}

	public bool Equals(ContractRecord? other)
	{
		if ((object)this == other)
		{
			return true;
		}
		// Lines are compared with the sequence object's own Equals, not element by element, so two
		// distinct collections holding the same periods count as equal only if that collection
		// type says so.
		return (object?)other != null && (EqualityContract == other.EqualityContract && EqualityComparer<Contract>.Default.Equals(contract, other.contract) && EqualityComparer<IEnumerable<SubscriptionPeriod>>.Default.Equals(lines, other.lines));
	}

	public ContractRecord Clone()
	{
		// The copy holds the same lines reference as this record, so both wrap one sequence.
		return new ContractRecord(this);
	}

	public void Deconstruct(out Contract contract, out IEnumerable<SubscriptionPeriod> lines)
	{
		contract = Contract;
		lines = GetLines();
	}

	private readonly Contract contract;

	private IEnumerable<SubscriptionPeriod> lines;
}
