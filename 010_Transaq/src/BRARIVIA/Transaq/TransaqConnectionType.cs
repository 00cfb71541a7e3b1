/*
 * Lists the account kinds a Transaq connection can use; only Demo counts as a demo.
 */
namespace BRARIVIA.Transaq
{
	public enum TransaqConnectionType
	{
		Real,
		HFT,
		Demo
	}
}
