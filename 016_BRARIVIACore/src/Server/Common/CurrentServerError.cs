/*
 * Pairs an error code with a message; the constructor sets both, and both stay writable
 * afterwards.
 */
namespace BRARIVIA.Core.Server.Common;

public class CurrentServerError
{
    public CurrentServerError(CurrentServerErrorCodes code, string message)
    {
        Code = code;
        Message = message;
    }

    public CurrentServerErrorCodes Code { get; set; }
    public string Message { get; set; }
}
