using System;
using System.Collections.Generic;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// What a connector accepts for orders on one security, and the option objects the platform
    /// shows for each kind of order (null where there is none).
    /// </summary>
    public interface ISecurityTradingOptions
    {
        TimeInForce TimeInForce { get; }

        TriggerPriceType TriggerPriceTypes { get; }

        object CreateMarketOrderFlagsObject();

        object CreateLimitOrderFlagsObject();

        object CreateConditionalMarketOrderFlagsObject();

        object CreateConditionalLimitOrderFlagsObject();
    }

    /// <summary>
    /// A connector whose broker keeps positions under settlement limits.
    /// </summary>
    public interface ISupportTPlusLimits
    {
        TPlusLimits? TPlusLimit { get; }

        IEnumerable<TPlusLimits> GetTPlusLimits(Security security);
    }

    /// <summary>
    /// A connector that can change the user's password on its server.
    /// </summary>
    public interface IPasswordChanger
    {
        event Action PasswordChangedSuccessfully;

        event Action<Exception> PasswordChangingFailed;

        void ChangePassword(string oldPassword, string newPassword);
    }

    /// <summary>
    /// A connector that streams liquidation orders.
    /// </summary>
    public interface ILiquidationFeed
    {
        event Action<IEnumerable<Order>> NewLiquidations;

        void SubscribeToLiquidationData(IEnumerable<Security> securities = null);

        void UnsubscribeFromLiquidationData(IEnumerable<Security> securities = null);
    }
}

namespace OBVENO.DataFeedsCore.Rebate
{
    /// <summary>
    /// Whether the user's exchange account earns rebates through the platform.
    /// </summary>
    public interface IRebateInfo
    {
        bool IsAffiliatedWithObveno { get; }

        bool IsAffiliated { get; }

        bool IfNewUser { get; }

        bool RebateWorking { get; }

        string BrokerId { get; }

        long? ReferrerId { get; }
    }

    public interface IRebateProvider
    {
        IRebateInfo GetRebateInfo();
    }
}
