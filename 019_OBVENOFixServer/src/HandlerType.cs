namespace OBVENO.FixServer
{
    /// <summary>
    /// The kinds of the FIX clients' requests the server hands on; their numbers are those of
    /// FixEntityType, past the core's entity types.
    /// </summary>
    public enum HandlerType
    {
        RequestMarketData = 200,
        RequestOrder = 201,
        RequestSecurities = 202,
        RequestPositions = 203,
        OrderRegister = 204,
        OrderMove = 205,
        OrderCancel = 206,
    }
}
