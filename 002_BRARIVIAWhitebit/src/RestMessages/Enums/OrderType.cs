namespace BRARIVIA.Whitebit.RestMessages.Enums;

/// <summary>
/// The kind of an order that a request body carries, which picks the endpoint of a new order.
/// </summary>
public enum OrderType
{
    MARKET,
    LIMIT,
}
