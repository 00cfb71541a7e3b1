/*
 * Error codes of the current-server lookup, valued as the matching HTTP status codes.
 */
namespace BRARIVIA.Core.Server.Common;

public enum CurrentServerErrorCodes
{
    BadRequest = 400,
    Unauthorized = 401,
    NotFound = 404,
    InternalError = 500
}
