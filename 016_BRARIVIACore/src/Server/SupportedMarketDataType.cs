/*
 * Adds a set of subscription flags to an instrument rule. An item is supported only when the
 * inherited contract or instrument filter passes and every requested flag is present in
 * MarketDataType.
 */
namespace BRARIVIA.Core.Server;

using System;

using BRARIVIA.Core.Models;

public class SupportedMarketDataType : SupportedInstrumentType
{
	#region fields

	private SubscriptionTypes _marketDataType;

	#endregion

	#region public properties

	public SubscriptionTypes MarketDataType { get => _marketDataType; set => _marketDataType = value; }

	#endregion

	#region methods

	public Boolean IsSupported(Contract contract, SubscriptionTypes marketDataType)
	{
		if (contract is null) throw new ArgumentNullException(nameof(contract));

		if (base.IsSupported(contract) is false) return false;

		if (!IsSupported(marketDataType)) return false;

		return true;
	}

	public Boolean IsSupported(Instrument instrument, SubscriptionTypes marketDataType)
	{
		if (instrument is null) throw new ArgumentNullException(nameof(instrument));

		if (base.IsSupported(instrument) is false) return false;

		if (!IsSupported(marketDataType)) return false;

		return true;
	}

	/// <summary>
	/// Tests whether the requested flags are a subset of MarketDataType. With Prints|Best, a
	/// request for Best gives Best == Best, which is true. A request for Best|Quotes gives Best,
	/// which differs, so it is false. A request of value zero always passes.
	/// </summary>
	public Boolean IsSupported(SubscriptionTypes marketDataType) => (MarketDataType & marketDataType) == marketDataType;

	#endregion

	#region overrided Object members

	public override String ToString() => $"{base.ToString()}, MarketDataType: {MarketDataType}";

	#endregion

	#region prohibited

	/// <summary>
	/// The base constructor runs first, so the code lists are already empty arrays when the default
	/// flags are set.
	/// </summary>
	public SupportedMarketDataType() => MarketDataType = SubscriptionTypes.Prints | SubscriptionTypes.Best | SubscriptionTypes.Quotes;

	#endregion
}
