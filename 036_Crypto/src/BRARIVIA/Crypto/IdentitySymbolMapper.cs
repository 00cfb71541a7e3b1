/*
 * A symbol mapper whose alias and character hooks both return their input, so Split rebuilds codes
 * from the regex groups unchanged.
 */
namespace BRARIVIA.Crypto;

internal sealed class IdentitySymbolMapper : SymbolMapperBase
{
	public IdentitySymbolMapper(System.Text.RegularExpressions.Regex regex)
		: base(regex)
	{
	}

	protected override string LookupAlias(string value)
	{
		return value;
	}

	protected override string GetSecondCharacter(string value)
	{
		return value;
	}
}
