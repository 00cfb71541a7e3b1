using System.Collections.Generic;

using BRARIVIA.Platform.Settings.Common;

/// <summary>
/// The commissions per instrument that the trading core charges and the commission settings
/// dialog edits (CommissionStore).
/// </summary>
internal interface ICommissionStore
{
	void Reset();

	decimal GetCommission(string instrument);

	IEnumerable<CommissionDataSettings> GetCommissions();

	void SaveCommissions(IEnumerable<CommissionDataSettings> profileInstruments);
}
