/*
 * Request body for setting leverage: the base request path, nonce and nonceWindow, plus an int
 * leverage.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages;

public class SetLeverageRequest : RequestBody
{
	private int leverage;

	[JsonProperty("leverage")]
	public int Leverage
	{
		get
		{
			return leverage;
		}
		set
		{
			leverage = value;
		}
	}

	public SetLeverageRequest(int leverage)
	{
		// The path is one slash plus the leverage URL.
		base.RequestUrl = "/" + RestUrls.UrlSetLeverage;
		Leverage = leverage;
	}
}
