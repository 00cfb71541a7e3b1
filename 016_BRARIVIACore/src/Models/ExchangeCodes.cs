namespace BRARIVIA.Core.Models;

/// <summary>
/// Codes of the exchanges that the platform's own code tells apart.
/// </summary>
public static class ExchangeCodes
{
    public const string Forts = "FORTS";
    public const string Cme = "CME";
    public const string Rts = "RTS";
}
