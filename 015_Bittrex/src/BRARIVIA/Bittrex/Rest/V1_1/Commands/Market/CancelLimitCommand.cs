/*
 * Builds the market "cancel" request, sent with the API key, which cancels one order identified by
 * its uuid and parses the reply as CancelOrderResponse.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Bittrex.Rest.Base;
using Utils.Common;

namespace BRARIVIA.Bittrex.Rest.V1_1.Commands.Market;

/// <summary>
/// Cancel a buy or sell order.
/// </summary>
internal class CancelLimitCommand : CommandBase<CancelOrderResponse>
{
    public CancelLimitCommand() : base(true, "cancel", ApiVersionKind.Version1_1, ApiSection.Market)
    {
    }

    public string Uuid { get; set; }

    protected internal override void AddAdditionalParameters(Dictionary<string, string> additionalParameters)
    {
        base.AddAdditionalParameters(additionalParameters);

        // A blank Uuid throws ArgumentException, so no parameter set is built without an order id.
        if (Uuid.IsNullOrWhiteSpace())
        {
            throw new ArgumentException("This value cannot be blank.", "Uuid");
        }

        additionalParameters.Add("uuid", Uuid);
    }
}
