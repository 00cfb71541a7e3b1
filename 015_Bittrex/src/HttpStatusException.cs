/*
 * An HTTP request exception that also records a numeric response status code, read back through
 * GetStatusCode. The message and inner exception pass to the base.
 */
using System;
using System.Net.Http;

internal sealed class HttpStatusException : HttpRequestException
{
    private readonly int m_responseCode;

    public HttpStatusException(int responseCode, string? message)
        : base(message)
    {
        m_responseCode = responseCode;
    }

    public HttpStatusException(int responseCode, string? message, Exception? inner) : base(message, inner)
    {
        m_responseCode = responseCode;
    }

    public int GetStatusCode()
    {
        return m_responseCode;
    }
}
