/*
 * Describes a filter rule for one instrument type, with optional include and exclude lists of
 * exchange, instrument and contract codes. The instrument check tests the type first, then the
 * instrument codes, then the exchange codes. The contract check runs the instrument check on
 * contract.Instrument and then tests the contract code lists. An empty include list places no
 * restriction, a code found in both lists is rejected, and all code comparisons ignore case under
 * the invariant culture.
 */
namespace BRARIVIA.Core.Server;

using System;
using System.Linq;
using System.Text;

using BRARIVIA.Core.Models;

using Utils.Common;
using Utils.Common.Collections;

public class SupportedInstrumentType
{
	#region fields

	private InstrumentTypes _instrumentType;
	/// <summary>
	/// InstrumentsCount is not read by any method here. SearchContractsRequired only affects
	/// ToString.
	/// </summary>
	private Int32? _instrumentsCount;

	private String[] _exchanges;
	private String[] _instruments;
	private String[] _contracts;

	private String[] _excludeExchanges;
	private String[] _excludeInstruments;
	private String[] _excludeContracts;

	private Boolean _searchContractsRequired;

	#endregion

	#region public properties

	public InstrumentTypes InstrumentType { get => _instrumentType; set => _instrumentType = value; }
	public Int32? InstrumentsCount { get => _instrumentsCount; set => _instrumentsCount = value; }

	public String[] Exchanges { get => _exchanges; set => _exchanges = value; }
	public String[] Instruments { get => _instruments; set => _instruments = value; }
	public String[] Contracts { get => _contracts; set => _contracts = value; }

	public String[] ExcludeExchanges { get => _excludeExchanges; set => _excludeExchanges = value; }
	public String[] ExcludeInstruments { get => _excludeInstruments; set => _excludeInstruments = value; }
	public String[] ExcludeContracts { get => _excludeContracts; set => _excludeContracts = value; }

	public Boolean SearchContractsRequired { get => _searchContractsRequired; set => _searchContractsRequired = value; }

	#endregion

	#region methods

	public Boolean IsSupported(Contract contract)
	{
		if (contract is null) throw new ArgumentNullException(nameof(contract));

		if (IsSupported(contract.Instrument) is false) return false;
		// For example, with Contracts = ["ABC"], a contract code "abc" passes this line. If
		// ExcludeContracts also holds "ABC", the contract is rejected on the next line.
		if (!Contracts.IsNullOrEmpty() && !Contracts.Contains(contract.Code, StringComparer.InvariantCultureIgnoreCase)) return false;
		if (!ExcludeContracts.IsNullOrEmpty() && ExcludeContracts.Contains(contract.Code, StringComparer.InvariantCultureIgnoreCase)) return false;

		return true;
	}

	public Boolean IsSupported(Instrument instrument)
	{
		if (instrument is null) throw new ArgumentNullException(nameof(instrument));

		// A type mismatch returns false before any list is examined.
		if (instrument.Type != InstrumentType) return false;

		if (!Instruments.IsNullOrEmpty() && !Instruments.Contains(instrument.Code, StringComparer.InvariantCultureIgnoreCase)) return false;
		if (!ExcludeInstruments.IsNullOrEmpty() && ExcludeInstruments.Contains(instrument.Code, StringComparer.InvariantCultureIgnoreCase)) return false;

		// instrument.Exchange is dereferenced only when one of the exchange lists is non-empty. A
		// null Exchange throws NullReferenceException at that point.
		if (!Exchanges.IsNullOrEmpty() && !Exchanges.Contains(instrument.Exchange.Code, StringComparer.InvariantCultureIgnoreCase)) return false;
		if (!ExcludeExchanges.IsNullOrEmpty() && ExcludeExchanges.Contains(instrument.Exchange.Code, StringComparer.InvariantCultureIgnoreCase)) return false;

		return true;
	}

	#endregion

	/// <summary>
	/// Writes one line for the type and one line per non-empty include or exclude list.
	/// SearchContractsRequired is appended without a line break, and only when it is true.
	/// </summary>
	public override String ToString()
	{
		StringBuilder result = new StringBuilder();

		result.AppendLine($"{nameof(InstrumentType)}: {InstrumentType}");

		AddArrayString(result, nameof(Exchanges), Exchanges, ExcludeExchanges);
		AddArrayString(result, nameof(Instruments), Instruments, ExcludeInstruments);
		AddArrayString(result, nameof(Contracts), Contracts, ExcludeContracts);

		if (SearchContractsRequired is true) result.Append($"{nameof(SearchContractsRequired)}");

		return result.ToString();
	}

	/// <summary>
	/// Reads .Length directly, so a null array assigned through a setter throws
	/// NullReferenceException here. The include line is written before its exclude line, and
	/// nothing is written when both lists are empty.
	/// </summary>
	private static void AddArrayString(StringBuilder stringBuilder, String prefix, String[] contains, String[] excludes)
	{
		var containsNotEmpty = contains.Length != 0;
		var excludesNotEmpty = excludes.Length != 0;

		if (containsNotEmpty is false && excludesNotEmpty is false) return;

		if (containsNotEmpty is true)
		{
			stringBuilder.AppendLine($"{prefix}: {contains.Join(", ")}");
			if (excludesNotEmpty is true) stringBuilder.AppendLine($"Exclude {prefix}: {excludes.Join(", ")}");
		}
		else
		{
			stringBuilder.AppendLine($"Exclude {prefix}: {excludes.Join(", ")}");
		}
	}

	#region prohibited

	/// <summary>
	/// Every list starts empty, so a fresh rule accepts any code and ToString can read lengths
	/// safely. InstrumentType keeps its enum default.
	/// </summary>
	public SupportedInstrumentType()
	{
		Exchanges = Array.Empty<String>();
		Instruments = Array.Empty<String>();
		Contracts = Array.Empty<String>();
		ExcludeExchanges = Array.Empty<String>();
		ExcludeInstruments = Array.Empty<String>();
		ExcludeContracts = Array.Empty<String>();
	}

	#endregion
}
