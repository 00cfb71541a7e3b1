/*
 * Error raised for a failed REST call, keeping the numeric error code and the requested URL.
 */
namespace BRARIVIA.Bybit;

public class BybitRestApiException : Exception
{
    public BybitRestApiException(string message, int errorCode, string fullUrl) : base(message)
    {
        ErrorCode = errorCode;
        FullUrl = fullUrl;
    }

    public int ErrorCode { get; set; }
    public string FullUrl { get; set; }

    /// <summary>
    /// Appends the code and URL to the standard exception text.
    /// </summary>
    public override string ToString()
    {
        return $"""
                {base.ToString()}
                Error code: {ErrorCode}
                Url: {FullUrl}
                """;
    }
}
