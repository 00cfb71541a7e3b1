/*
 * Wraps a sequence of instrument profiles as a MarketEventBase. It stores the given reference
 * itself and makes no copy.
 */
using System.Collections.Generic;
using com.dxfeed.ipf;

internal sealed class InstrumentProfileHolder : MarketEventBase
{
	private IEnumerable<InstrumentProfile> profiles;

	public IEnumerable<InstrumentProfile> GetProfiles()
	{
		return profiles;
	}

	public void SetProfiles(IEnumerable<InstrumentProfile> value)
	{
		profiles = value;
	}
}
