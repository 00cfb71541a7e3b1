using System;
using System.Collections.Generic;
using Utils.Common;

namespace BRARIVIA.Bittrex.Rest.Base;

/// <summary>
/// Command currency data class where data will be parsed into the <typeparamref name="TResult" /> type.
/// </summary>
/// <typeparam name="TResult">Type of the JSON response.</typeparam>
internal class CommandCurrencyData<TResult> : CommandBase<TResult>
{
    public CommandCurrencyData(bool useApiKey, string commandName, ApiSection section)
        : base(useApiKey, commandName, ApiVersionKind.Version1_1, section)
    {
    }

    public string Currency { get; set; }

    /// <summary>
    /// Throws before calling base, so an invalid currency adds nothing to the dictionary.
    /// </summary>
    protected internal override void AddAdditionalParameters(Dictionary<string, string> additionalParameters)
    {
        if (Currency.IsNullOrWhiteSpace())
        {
            throw new ArgumentException("This value cannot be blank.", "Currency");
        }
        
        base.AddAdditionalParameters(additionalParameters);
        // Dictionary.Add throws on a duplicate key, so subclasses must not add "currency" again.
        additionalParameters.Add("currency", Currency);
    }
}
