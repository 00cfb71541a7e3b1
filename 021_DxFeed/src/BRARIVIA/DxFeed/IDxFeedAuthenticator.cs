/*
 * Contract for getting a session token together with its entitlement strings.
 */
using System.Collections.Generic;

namespace BRARIVIA.DxFeed
{
	public interface IDxFeedAuthenticator
	{
		(string sessionToken, ICollection<string> entitlements) GetToken();
	}
}
