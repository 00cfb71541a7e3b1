/*
 * Carries one account value update, a key with its value and currency, as an IbMessage tagged
 * UpdateAccountValue. All three strings are readonly and are set only by the constructor.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.InteractiveBrokers2;

internal sealed class UpdateAccountValueMessage : IbMessage
{
    private readonly string _key;
    private readonly string _value;
    private readonly string _currency;

    public UpdateAccountValueMessage(string key, string value, string currency)
    {
        _key = key;
        _value = value;
        _currency = currency;

        MessageType = MessageTypes.UpdateAccountValue;
    }

    public string GetKey()
    {
        return _key;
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
    /// The text lists the type, key, value and currency in that order, each after a resolved
    /// resource string.
    /// </summary>
    public override string ToString()
    {
        return ResourceLoader.ResolveString(1526881094) +
               $"{MessageType}" +
               ResourceLoader.ResolveString(1526876685) +
               $"{GetKey()}" +
               ResourceLoader.ResolveString(1526881124) +
               $"{GetValue()}" +
               ResourceLoader.ResolveString(1526876702) +
               $"{GetCurrency()}";
    }
}
