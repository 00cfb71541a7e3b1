/*
 * Extends the instruments provider with feed lookups by contract or contract identifier, a notice
 * as each feed loads, the favourite contracts, and the candle types a feed supports.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Platform.Settings.Instruments;

/// <summary>
/// The platform's instruments with the feed of each contract and the user's favourites.
/// </summary>
public interface ISecurityProvider : IInstrumentsProvider
{
	void AddSecurityLoaded(Action<InstrumentFeed> handler);

	/// <summary>
	/// Takes the handler that was given to AddSecurityLoaded.
	/// </summary>
	void RemoveSecurityLoaded(Action<InstrumentFeed> handler);

	InstrumentFeed GetSecurity(Contract contract);

	InstrumentFeed GetSecurityById(ContractIdentifier identifier);

	InstrumentFeed[] GetAllSecurities();

	void ResetCache();

	IEnumerable<FavoriteContract> GetFavoriteContracts();

	void SetFavoriteContracts(IEnumerable<FavoriteContract> contracts);

	IEnumerable<CandleTypes> GetSupportedCandleTypes(InstrumentFeed security);
}
