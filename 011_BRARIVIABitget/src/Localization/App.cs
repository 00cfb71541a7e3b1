namespace BRARIVIA.Bitget.Localization;

/// <summary>The keys of the connector's own texts.</summary>
public enum BitgetKeys
{
    TaskWasCanceled,
    ErrorInLeverage,
    GettingMaxmaxLeverage,
    HttpConnectQueryPositionMode,
    Fail,
    NotExistAccount,
    GetAccountError
}

/// <summary>
/// The connector's texts by key (<c>App.ResString(key)</c>). Its resources are not in the part: only the called
/// signature, giving back the key's number as text.
/// </summary>
public static class App
{
    public static string ResString(BitgetKeys key) => ((int)key).ToString(System.Globalization.CultureInfo.InvariantCulture);
}
