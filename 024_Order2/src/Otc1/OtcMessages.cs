using ProtoBuf;

namespace Otc1
{
    /// <summary>A request to change the state of an OTC instance; the part sets none of its fields.</summary>
    [ProtoContract]
    public class ChangeOtcStateRequest
    {
    }

    /// <summary>The result of ChangeOtcStateRequest; the part reads none of its fields.</summary>
    [ProtoContract]
    public class ChangeOtcStateResult
    {
    }

    /// <summary>A request to fill a cash order; the part sets none of its fields.</summary>
    [ProtoContract]
    public class FillCashOrderRequest
    {
    }

    /// <summary>The result of FillCashOrderRequest; the part reads none of its fields.</summary>
    [ProtoContract]
    public class FillCashOrderResult
    {
    }

    /// <summary>A cash order of a hedge book; the part reads none of its fields.</summary>
    [ProtoContract]
    public class CashOrderDetails
    {
    }

    /// <summary>A link between a cash order and its hedge orders; the part reads none of its fields.</summary>
    [ProtoContract]
    public class CashToHedgeOrdersLink
    {
    }
}
