namespace BRARIVIA.Okx;

/// <summary>
/// The exchange's words the connector puts in its order requests and compares its replies with.
/// </summary>
internal static class Resources
{
    public const string SpotInstType = "SPOT";
    public const string SwapInstType = "SWAP";

    /// <summary>Trade modes: spot without margin, isolated or cross margin.</summary>
    public const string Cash = "cash";
    public const string Isolated = "isolated";
    public const string Cross = "cross";

    public const string Buy = "buy";
    public const string Sell = "sell";

    public const string Market = "market";
    public const string Limit = "limit";
    public const string OrdTypePostOnly = "post_only";
    public const string OrdTypeIoc = "ioc";
    public const string OrdTypeFok = "fok";
    /// <summary>The algo order type of a stop.</summary>
    public const string Trigger = "conditional";

    /// <summary>Trigger price types.</summary>
    public const string Last = "last";
    public const string Mark = "mark";
    public const string Index = "index";

    public const string OPositionTrueKey = "true";
    public const string OPositionFalseKey = "false";

    /// <summary>The tag an order goes with.</summary>
    public const string OrderTag = "";

    /// <summary>The code of a reply that succeeded.</summary>
    public const string SuccessCode = "0";

    /// <summary>The base currency of a contract instrument.</summary>
    public const string Cont = "CONT";

    public const string OSetLeverageInfoErrorMsg = "Set leverage error: ";
}
