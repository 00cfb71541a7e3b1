/// <summary>
/// The platform's services could not be made ready after sign-in; the inner exception tells why.
/// </summary>
internal sealed class InitializationException : System.Exception
{
    public InitializationException(string message, System.Exception innerException) : base(message, innerException)
    {
    }
}
