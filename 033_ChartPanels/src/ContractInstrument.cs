/*
 * Orders favorite contract nodes so that, for one instrument, dated contracts come before
 * continuous ones, and within each group later expirations come first.
 */
using System;
using BRARIVIA.Core.Models;

internal sealed class ContractInstrument : FavoriteInstrumentBase
{
	public ContractInstrument(Contract d, InstrumentNode s)
		: base(d, s)
	{
		if (s == null)
		{
			throw new ArgumentNullException("instrument");
		}
		SetFavoritesService(s);
		InstrumentName = s.Name;
	}

	protected override int CompareNodes(FilterNode d)
	{
		ContractInstrument other = d as ContractInstrument;
		if (this == other)
		{
			return 0;
		}
		if (other == null)
		{
			// Nodes of any other type sort before this one.
			return 1;
		}
		if (Contract.IsContinuos == other.Contract.IsContinuos)
		{
			// The arguments are reversed to give descending expiration. Because Nullable.Compare
			// ranks null lowest, contracts with no expiration go last in their group.
			return Nullable.Compare(other.Contract.Expiration, Contract.Expiration);
		}
		// Bool comparison puts non-continuous (false) before continuous (true).
		return Contract.IsContinuos.CompareTo(other.Contract.IsContinuos);
	}
}
