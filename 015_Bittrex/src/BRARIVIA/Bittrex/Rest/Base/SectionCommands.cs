namespace BRARIVIA.Bittrex.Rest.Base;

/// <summary>
/// Market data command of the public section, sent without the API key.
/// </summary>
internal class SectionPublicCommandMarketData<TResult> : CommandMarketData<TResult>
{
    public SectionPublicCommandMarketData(string commandName, bool isRequired = true)
        : base(commandName, ApiSection.Public, isRequired)
    {
    }
}

/// <summary>
/// Market data command of the market section (trading), signed with the API key.
/// </summary>
internal class SectionMarketCommandMarketData<TResult> : CommandMarketData<TResult>
{
    public SectionMarketCommandMarketData(string commandName, bool isRequired = true)
        : base(true, commandName, ApiSection.Market, isRequired)
    {
    }
}

/// <summary>
/// Currency command of the account section, signed with the API key.
/// </summary>
internal class SectionAccountCommandCurrencyData<TResult> : CommandCurrencyData<TResult>
{
    public SectionAccountCommandCurrencyData(string commandName)
        : base(true, commandName, ApiSection.Account)
    {
    }
}
