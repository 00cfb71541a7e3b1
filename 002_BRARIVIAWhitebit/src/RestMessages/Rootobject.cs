/*
 * Wraps a MarketInfo array, bound under the name Property1 itself.
 */
namespace BRARIVIA.Whitebit.RestMessages;

public class Rootobject
{
	private MarketInfo[] property1;

	public MarketInfo[] Property1
	{
		get
		{
			return property1;
		}
		set
		{
			property1 = value;
		}
	}
}
