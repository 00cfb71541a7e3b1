using System;
using BRARIVIA.DxFeed;
using Utils.Common.Logging;


/// <summary>
/// Returns a token set in advance and sends no request. The detail list is always empty.
/// </summary>
sealed class StaticTokenAuthenticator : IDxFeedAuthenticator
{
    readonly ILoggerSource logger;
    string staticToken;
    public StaticTokenAuthenticator(ILoggerSource logger)
    {
        if (null == logger)
        {
            throw new ArgumentNullException(nameof(logger));
        }
        this.logger = logger;
    }
    public string GetStaticToken()
    {
        return staticToken;
    }
    public void SetStaticToken(string value)
    {
        this.staticToken = value;
    }
    public (string, System.Collections.Generic.ICollection<string>) GetToken()
    {
        // There is no login to log here, and the token itself is a secret, so neither goes to the log.
        LoggerHelper.LogInfo(logger, "DxFeed auth token request, static token");
        return (GetStaticToken(), Array.Empty<string>());
    }
}
