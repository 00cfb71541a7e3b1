using System.Net.Http;
using Utils.Common.Logging;

namespace BRARIVIA.Whitebit.LogHandler;

/// <summary>
/// Sends a request of one kind and logs it: a request that fails is logged and answered with null.
/// </summary>
public class LogHandler : BaseLoggerSource
{
    public static readonly LogHandler WhitebitHttp = new();

    public async Task<HttpResponseMessage> HandleAsync(Func<Task<HttpResponseMessage>> send, string request = null)
    {
        try
        {
            var response = await send();
            this.LogDebug($"{request} -> {(int)response.StatusCode}");
            return response;
        }
        catch (Exception ex)
        {
            this.LogError($"{request} failed", ex);
            return null;
        }
    }
}
