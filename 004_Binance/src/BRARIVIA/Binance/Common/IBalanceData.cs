// ReSharper disable once CheckNamespace
namespace BRARIVIA.Binance.Common
{
    /// <summary>
    /// One asset's balance of a spot or margin account.
    /// </summary>
    internal interface IBalanceData
    {
        string Asset { get; }

        decimal Free { get; }

        decimal Locked { get; }
    }

    /// <summary>
    /// One asset's balance of the futures account.
    /// </summary>
    internal interface IAssetData
    {
        string Asset { get; }

        decimal WalletBalance { get; }

        decimal MarginBalance { get; }

        decimal UnrealizedProfit { get; }
    }
}
