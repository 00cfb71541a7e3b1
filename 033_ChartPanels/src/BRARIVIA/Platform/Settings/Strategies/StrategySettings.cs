/*
 * Ties a strategy string to an account, a security, a numeric contract id and an optional
 * TPlusLimits value from the data-feed library. The string members start null and ContractId
 * starts at zero.
 */
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Platform.Settings.Strategies;

public class StrategySettings
{
    #region Fields
    string _accountId;
    string _securityId;
    long _contractId;
    /// <summary>
    /// Nullable, so an unset value stays distinct from every member of the enum.
    /// </summary>
    TPlusLimits? _tPlusLimit;
    string _strategy;
    #endregion

    #region Properties
    public string AccountId { get => _accountId; set => _accountId = value; }
    public string SecurityId { get => _securityId; set => _securityId = value; }
    public long ContractId { get => _contractId; set => _contractId = value; }
    public TPlusLimits? TPlusLimit { get => _tPlusLimit; set => _tPlusLimit = value; }
    public string Strategy { get => _strategy; set => _strategy = value; }

    #endregion
}
