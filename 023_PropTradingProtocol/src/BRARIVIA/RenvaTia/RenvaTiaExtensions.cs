/*
 * String helpers that reduce an instrument id to a platform name.
 */
namespace BRARIVIA.RenvaTia;

using System.Linq;

public static class RenvaTiaExtensions
{
    /// <summary>
    /// With two or more digits, removes the second-to-last character: "ES25" becomes "ES5", while
    /// "ES5" stays as it is.
    /// </summary>
    public static string TrimContractName(this string symbol)
    {
        return symbol.Count(char.IsDigit) >= 2 ? symbol.Remove(symbol.Length - 2, 1) : symbol;
    }

    /// <summary>
    /// Drops the first character, keeps the text before the first colon, then trims it: "/ES25:X"
    /// gives "ES5". An empty string throws at Remove.
    /// </summary>
    public static string GetPlatformName(this string instId)
    {
        return instId.Remove(0, 1).Split(':').First().TrimContractName();
    }
}
