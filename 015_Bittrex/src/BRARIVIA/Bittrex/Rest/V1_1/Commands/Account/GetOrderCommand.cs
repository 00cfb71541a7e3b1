/*
 * Builds the account "getorder" request, sent with the API key, which looks up one order by its
 * uuid and parses the reply as OrderDataForGetOrderResponse.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Bittrex.Rest.Base;
using BRARIVIA.Bittrex.Rest.V1_1.Model;
using Utils.Common;

namespace BRARIVIA.Bittrex.Rest.V1_1.Commands.Account;

internal class GetOrderCommand : CommandBase<OrderDataForGetOrderResponse>
{
    public GetOrderCommand() : base(true, "getorder", ApiVersionKind.Version1_1, ApiSection.Account)
    {
    }

    public string Uuid { get; set; }

    protected internal override void AddAdditionalParameters(Dictionary<string, string> additionalParameters)
    {
        base.AddAdditionalParameters(additionalParameters);

        // A blank Uuid throws after the base parameters are added but before "uuid" is appended.
        if (Uuid.IsNullOrWhiteSpace())
        {
            throw new ArgumentException("This value cannot be blank.", "Uuid");
        }

        additionalParameters.Add("uuid", Uuid);
    }
}
