/*
 * Base for limit order commands that checks quantity and rate, then adds them after the inherited
 * market parameters; replies are parsed as RegisterOrderResponse.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Bittrex.Rest.V1_1.Model;
using Utils.Common;

namespace BRARIVIA.Bittrex.Rest.Base;

internal class LimitCommand : SectionMarketCommandMarketData<RegisterOrderResponse>
{
    /// <summary>
    /// Subclasses pass only the API command name.
    /// </summary>
    protected LimitCommand(string commandName) : base(commandName)
    {
    }

    public decimal Quantity { get; set; }

    public decimal Rate { get; set; }

    protected internal override void AddAdditionalParameters(Dictionary<string, string> additionalParameters)
    {
        // Both checks run before the base call, so a bad order throws before the market is checked
        // or any parameter is added. An unset decimal is 0, which fails here.
        if (Quantity <= 0)
        {
            throw new ArgumentException("This value cannot be blank or less than zero.", "Quantity");
        }

        if (Rate <= 0)
        {
            throw new ArgumentException("This value cannot be blank or less than zero.", "Rate");
        }

        base.AddAdditionalParameters(additionalParameters);

        additionalParameters.Add("quantity", Quantity.ToInvariantString());
        additionalParameters.Add("rate", Rate.ToInvariantString());
    }
}
