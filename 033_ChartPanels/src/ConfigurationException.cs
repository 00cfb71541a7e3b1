internal sealed class ConfigurationException : System.Exception
{
    private readonly string details;
    private readonly bool flag;
    private bool secondaryFlag;

    public ConfigurationException(string message, bool flag, string details, System.Exception innerException) : base(message, innerException)
    {
        this.flag = flag;
        this.details = details;
    }

    /// <summary>
    /// This overload leaves the flag false and the details null.
    /// </summary>
    public ConfigurationException(string message, System.Exception innerException) : base(message, innerException)
    {
        flag = false;
        details = null;
    }

    public string GetDetails()
    {
        return details;
    }

    public bool GetFlag()
    {
        return flag;
    }

    public bool GetSecondaryFlag()
    {
        return secondaryFlag;
    }

    /// <summary>
    /// Unlike the flag and details, this value can be changed after construction and starts false.
    /// </summary>
    public void SetSecondaryFlag(bool value)
    {
        secondaryFlag = value;
    }
}
