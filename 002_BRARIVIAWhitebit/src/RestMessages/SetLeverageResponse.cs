/*
 * Reads the reply's leverage as an int, beside the base error fields.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages;

public class SetLeverageResponse : RestResponse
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
}
