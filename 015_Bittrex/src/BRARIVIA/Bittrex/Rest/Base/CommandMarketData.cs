using System;
using System.Collections.Generic;
using Utils.Common;

namespace BRARIVIA.Bittrex.Rest.Base;

/// <summary>
/// Command market data class where data will be parsed into the <typeparamref name="TResult" /> type.
/// </summary>
/// <typeparam name="TResult">Type of the JSON response.</typeparam>
internal class CommandMarketData<TResult> : CommandBase<TResult>
{
    private readonly bool _isRequired;

    /// <summary>
    /// Every market command targets API version 1.1, whose market parameters it sends; isRequired
    /// defaults to true so a blank market throws unless the caller opts out.
    /// </summary>
    public CommandMarketData(string commandName, ApiSection section, bool isRequired = true)
        : base(commandName, ApiVersionKind.Version1_1, section)
    {
        _isRequired = isRequired;
    }

    public CommandMarketData(bool useApiKey, string commandName, ApiSection section, bool isRequired = true)
        : base(useApiKey, commandName, ApiVersionKind.Version1_1, section)
    {
        _isRequired = isRequired;
    }

    public string Market { get; set; }

    protected internal override void AddAdditionalParameters(Dictionary<string, string> additionalParameters)
    {
        // Blank market only fails when required; optional commands simply omit the parameter
        // below.
        if (_isRequired && Market.IsNullOrWhiteSpace())
        {
            throw new ArgumentException("This value cannot be blank.", "Market");
        }

        base.AddAdditionalParameters(additionalParameters);

        // Skipping blank values keeps an empty "market" entry out of the request for optional
        // commands.
        if (!Market.IsNullOrWhiteSpace())
        {
            additionalParameters.Add("market", Market);
        }
    }
}
