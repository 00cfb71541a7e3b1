/// <summary>
/// Exception that carries a message and inner exception, plus a details string and a dumpCreated
/// flag fixed at construction. A second flag, needReinitialize, stays writable so a handler can set
/// it after the throw; it starts false.
/// </summary>
internal sealed class ConfigurationException : System.Exception
{
    private readonly string details;
    private readonly bool dumpCreated;
    private bool needReinitialize;

    public ConfigurationException(string message, bool dumpCreated, string details, System.Exception innerException) : base(message, innerException)
    {
        this.dumpCreated = dumpCreated;
        this.details = details;
    }

    /// <summary>
    /// This constructor leaves details null and dumpCreated false, so GetDetails returns null and
    /// GetFlag returns false.
    /// </summary>
    public ConfigurationException(string message, System.Exception innerException) : base(message, innerException)
    {
        dumpCreated = false;
        details = null;
    }

    public string GetDetails()
    {
        return details;
    }

    public bool GetFlag()
    {
        return dumpCreated;
    }

    public bool GetSecondaryFlag()
    {
        return needReinitialize;
    }

    public void SetSecondaryFlag(bool value)
    {
        needReinitialize = value;
    }
}
