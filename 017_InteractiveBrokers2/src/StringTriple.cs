/*
 * Groups three strings: exchange goes to First, type to Second and currency to Third.
 */
using OBVENO.DataFeedsCore;

internal sealed class StringTriple
{
    public string First = string.Empty;
    public string Third = string.Empty;
    public string Second = string.Empty;

    public StringTriple(string exchange, string type, string currency)
    {
        First = exchange;
        Third = currency;
        Second = type;
    }
}
