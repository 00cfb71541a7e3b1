/*
 * Sends Bitget requests over HTTP, and over the websocket on each value calculation.
 * OnCalculateValues moves to the connector thread, does nothing while the websocket is down, and
 * waits for one rate-limiter unit before sending. HttpRequestAsync builds the message, attaches
 * any JSON body and returns the typed reply, or null when the call is cancelled.
 */
using Newtonsoft.Json;

using BRARIVIA.Bitget.Common;
using BRARIVIA.Bitget.RestMessages;

using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Utils.Common.Logging;

namespace BRARIVIA.Bitget;

public partial class BitgetConnector
{
    #region IConnector impl.

    public override async void OnCalculateValues()
    {
        await SwitchToConnectorThreadAsync();

        if (!_ws.IsConnected)
            return;

        await _rateLimiter.WaitAsync(1);

        SendRequest("request", _ws);
    }
    #endregion

    #region HTTP methods

    private async Task<T?> HttpRequestAsync<T>(HttpMethod method, string path, string? requestContent = default, bool authenticationRequired = true, bool debug = false)
        where T : class, IResponse
    {
        // Only authenticated calls go through CreateRequestMessage; public ones get a plain
        // message built from the path as given.
        var requestMessage = authenticationRequired
            ? CreateRequestMessage(method, path, requestContent)
            : new(method, path);

        if (requestContent is not null)
            requestMessage.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");

        var url = requestMessage.RequestUri.ToString();

        this.LogDebug("Send request {method} to {url}", method.ToString(), url);

        try
        {
            var sw = Stopwatch.StartNew();
            // Passing _disconnectToken lets a disconnect abort calls in flight, which lands in the
            // TaskCanceledException branch.
            var response = await http.SendAsync(requestMessage, _disconnectToken.Token).ConfigureAwait(false);
            sw.Stop();

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            this.LogDebug("Received response {method} from {url} - {content} {sw}", method.ToString(), url, content, sw.ElapsedMilliseconds);

            // Dates in the reply are read as UTC.
            var deserializedObject = JsonConvert.DeserializeObject<T>(content, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc });
            this.LogDebug("Deserialized from {url} - {deserializedObject}", deserializedObject);

            return deserializedObject;
        }
        catch (TaskCanceledException e)
        {
            // Cancellation, whether from a disconnect or an HttpClient timeout, comes back as
            // null, so callers must handle a null result.
            this.LogInfo($"HTTP - {method} to {url} failed with task canceled exception. {e.Message}");
            return null;
        }
        catch (HttpRequestException)
        {
            throw;
        }
        catch (Exception e)
        {
            // Any other failure, including JSON errors, is rethrown with the method and URL,
            // keeping the original as the inner exception.
            throw new Exception($"HTTP - {method} to {url} failed with exception. {e.Message}", e);
        }
    }
    #endregion
}
