using System;
using BRARIVIA.Core.Server;
using BRARIVIA.SystemStatistics;

/// <summary>
/// What the statistics and the usage service say about this run of the program: read from the
/// sign-in client and the product at the moment each record is made, so they follow the session.
/// The instance id is made once per run; the connection token is the session's.
/// </summary>
internal sealed class DefaultSystemStatisticSessionStore : ISystemStatisticSessionStore
{
    private readonly Func<string> sessionToken;
    private readonly Func<string> login;
    private readonly Func<AccountTypes?> accountType;
    private readonly Func<DateTime?> expiryDate;
    private readonly Func<string> productDescription;
    private readonly string instanceId = Guid.NewGuid().ToString("N");

    public DefaultSystemStatisticSessionStore(Func<string> sessionToken, Func<string> login, Func<AccountTypes?> accountType, Func<DateTime?> expiryDate, Func<string> productDescription)
    {
        this.sessionToken = sessionToken;
        this.login = login;
        this.accountType = accountType;
        this.expiryDate = expiryDate;
        this.productDescription = productDescription;
    }

    public string GetAppVersion() => productDescription();

    public string GetAccountType() => accountType()?.ToString();

    /// <summary>
    /// Unknown (null) while no expiry date is known.
    /// </summary>
    public bool? GetAccountIsExpired()
    {
        DateTime? expiry = expiryDate();
        return expiry.HasValue ? expiry.Value < DateTime.Now : null;
    }

    public string GetConnectionToken() => sessionToken();

    public string GetInstanceId() => instanceId;

    public string GetSessionToken() => sessionToken();

    public string GetUserToken() => login();
}
