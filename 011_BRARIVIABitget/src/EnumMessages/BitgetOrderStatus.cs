namespace BRARIVIA.Bitget.EnumMessages;

/// <summary>
/// The order states the exchange's order stream gives in "status" (compared as text).
/// </summary>
public static class BitgetOrderStatus
{
    public const string Order_New = "new";

    public const string Order_Partial_Filled = "partial-fill";

    public const string Order_Full_Filled = "full-fill";

    public const string Order_Cancelled = "cancelled";
}
