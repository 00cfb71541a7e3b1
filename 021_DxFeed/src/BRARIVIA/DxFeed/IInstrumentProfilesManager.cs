/*
 * Describes a source of instrument profiles, with its address, credentials and update period, and
 * loads profiles from a data path.
 */
using System;
using System.Collections.Generic;
using System.Security;
using com.dxfeed.ipf;

namespace BRARIVIA.DxFeed
{
	public interface IInstrumentProfilesManager
	{
		string Address { get; set; }

		string Login { get; set; }

		SecureString Password { get; set; }

		TimeSpan UpdatePeriod { get; set; }

		IEnumerable<InstrumentProfile> Load(string dataPath);
	}
}
