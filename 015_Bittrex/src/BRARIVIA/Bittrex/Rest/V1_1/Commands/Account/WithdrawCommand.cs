using BRARIVIA.Bittrex.Rest.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using Utils.Common;

namespace BRARIVIA.Bittrex.Rest.V1_1.Commands.Account;

/// <summary>
/// Sends cryptocurrency from your account to the provided address.
/// </summary>
internal class WithdrawCommand : SectionAccountCommandCurrencyData<Model.OrderUuidResult>
{
    public WithdrawCommand() : base("withdraw")
    {
    }

    /// <summary>
    /// The amount to withdraw in <see cref="CommandCurrencyData{TResult}.Currency"/>.
    /// </summary>
    public decimal Quantity { get; set; }

    /// <summary>
    /// The address where to send the funds.
    /// </summary>
    public string Address { get; set; }
    
    /// <summary>
    /// Id of the payment as in the case where string is needed to identify payment for memo, paymentid etc.
    /// </summary>
    public string Paymentid { get; set; }

    /// <summary>
    /// Quantity and address are validated before base, so the currency check in the base class runs
    /// only after these pass.
    /// </summary>
    protected internal override void AddAdditionalParameters(Dictionary<string, string> additionalParameters)
    {
        if (Quantity <= 0)
        {
            throw new ArgumentException("This value cannot be blank or less than zero.", "Quantity");
        }

        if (Address.IsNullOrWhiteSpace())
        {
            // No parameter name is passed here, unlike the other checks in this method.
            throw new ArgumentException("The address cannot be blank.");
        }
        
        base.AddAdditionalParameters(additionalParameters);
        // InvariantCulture keeps the decimal point independent of the current culture, e.g. 1.25
        // stays "1.25".
        additionalParameters.Add("quantity", Quantity.ToString(CultureInfo.InvariantCulture));
        additionalParameters.Add("address", Address);
        
        // The payment id is optional and only sent when non-blank, since some currencies need no
        // memo.
        if (!Paymentid.IsNullOrWhiteSpace())
        {
            additionalParameters.Add("paymentid", Paymentid);
        }
    }
}
