using BRARIVIA.Bittrex.Rest.Base;

namespace BRARIVIA.Bittrex.Rest.V1_1.Commands.Account;

/// <summary>
/// The account's balance in every currency.
/// </summary>
internal class GetBalancesCommand : CommandBase<Balances>
{
    public GetBalancesCommand() : base(true, "getbalances", ApiVersionKind.Version1_1, ApiSection.Account)
    {
    }
}
