/*
 * Carries one account summary entry (account, tag, value and currency under a request id) as an
 * IbMessage whose MessageType the constructor sets to AccountSummary.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.InteractiveBrokers2;

internal sealed class AccountSummaryMessage : IbMessage
{
    private readonly string _account;
    private readonly string _tag;
    /// <summary>
    /// Unlike the other fields, the request id is not readonly and can still be replaced through
    /// SetRequestId after construction.
    /// </summary>
    private int _requestId;
    private readonly string _value;
    private readonly string _currency;

    public AccountSummaryMessage(string account, string tag, int reqId, string value, string currency)
    {
        SetRequestId(reqId);
        _account = account;
        _tag = tag;
        _value = value;
        _currency = currency;

        MessageType = MessageTypes.AccountSummary;
    }

    public string GetAccount()
    {
        return _account;
    }

    public string GetTag()
    {
        return _tag;
    }

    public int GetRequestId()
    {
        return _requestId;
    }

    public void SetRequestId(int value)
    {
        _requestId = value;
    }

    public string GetValue()
    {
        return _value;
    }

    public string GetCurrency()
    {
        return _currency;
    }

    /// <summary>
    /// The text joins resolved resource strings with the message type, account and tag. Value,
    /// currency and request id are left out of it.
    /// </summary>
    public override string ToString()
    {
        return ResourceLoader.ResolveString(1526881094) +
               $"{MessageType}" +
               ResourceLoader.ResolveString(1526881111) +
               $"{GetAccount()}" +
               ResourceLoader.ResolveString(1526881124) +
               $"{GetTag()}";
    }
}
