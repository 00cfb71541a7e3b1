using OBVENO.Types;

/// <summary>
/// Names of the markets a big trade comes from, as the tape shows them.
/// </summary>
internal static class MarketsExtensions
{
    public static string Name(this Markets market) => market.ToString();
}
