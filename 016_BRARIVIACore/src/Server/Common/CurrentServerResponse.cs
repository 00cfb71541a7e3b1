/*
 * Response envelope holding an error flag, an error object and a server description.
 */
namespace BRARIVIA.Core.Server.Common;

public class CurrentServerResponse
{
    public bool IsError { get; set; }
    public CurrentServerError Error { get; set; }
    public CurrentServer CurrentServer { get; set; }
}
