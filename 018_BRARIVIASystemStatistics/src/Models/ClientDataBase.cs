/*
 * Base for statistic records that carries the session-identifying fields: the instance, session
 * and user tokens, the account type and the expiry flag. SystemStatisticsExtensions.Write
 * overwrites all five from the session store before writing a record to the trace.
 */
using Utils.Common.SystemStatistics;

namespace BRARIVIA.SystemStatistics.Models;

public abstract class ClientDataBase : ISystemStatisticData
{
    private string? _SessionToken;
    private string? _InstanceId;
    private string? _UserToken;
    private string? _AccountType;
    private bool _IsExpired;

    public string? SessionToken
    {
        get => _SessionToken;
        set => _SessionToken = value;
    }

    public string? InstanceId
    {
        get => _InstanceId;
        set => _InstanceId = value;
    }

    public string? UserToken
    {
        get => _UserToken;
        set => _UserToken = value;
    }

    public string? AccountType
    {
        get => _AccountType;
        set => _AccountType = value;
    }

    public bool IsExpired
    {
        get => _IsExpired;
        set => _IsExpired = value;
    }
}
