/*
 * Transaq logging detail levels, numbered from 1: Minimum 1, Normal 2, Maximum 3.
 */
namespace BRARIVIA.Transaq
{
	public enum TransaqLogLevel
	{
		Minimum = 1,
		Normal,
		Maximum
	}
}
