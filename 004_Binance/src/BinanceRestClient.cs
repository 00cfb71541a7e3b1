/*
 * Sends commands to a REST API over HTTP and turns each reply into a BaseResponse or an
 * ErrorResponse. SendCommand routes a GetServerTime command to a clock sync that measures the
 * offset between server and local time. Every other command goes through BuildUri, which appends
 * the query string and, for commands with UseApiKey, a timestamp and an HMAC-SHA256 signature. The
 * stored offset is shared state: GetTimestamp adds it to UtcNow, so signed requests carry
 * server-aligned time only after a GetServerTime call has run. Failures by status code or
 * exception are mapped to ErrorResponse by the ConvertToResponse overloads rather than thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BRARIVIA.Binance;
using BRARIVIA.Binance.Rest.Commands;
using BRARIVIA.Binance.Rest.Common;
using BRARIVIA.Binance.SystemMessages;
using Utils.Common;
using Utils.Common.Logging;

/// <summary>
/// Owns one HttpClient and one HMAC instance, both released by Dispose.
/// </summary>
internal sealed class BinanceRestClient : BaseLoggerSource, IDisposable
{
    #region Fields

    private readonly HMACSHA256 _sha256;
    private readonly HttpClient _httpClient;
    private readonly string _host;
    /// <summary>
    /// Server time minus local time, written by SendGetServerTimeAsync and read by GetTimestamp; it
    /// stays zero until the first sync.
    /// </summary>
    private TimeSpan _timeCorrection;

    #endregion
    #region Constructor

    public BinanceRestClient(string host, string httpAgent, string secret)
    {
        if (host == null)
            throw new ArgumentNullException(nameof(host));

        if (httpAgent == null)
            throw new ArgumentNullException(nameof(httpAgent));

        if (secret == null)
            throw new ArgumentNullException(nameof(secret));

        _host = host;
        _httpClient = CreateHttpClient(httpAgent);
        _sha256 = CreateHmacSha256(secret);
        LoggerName = $"{ExchangeNames.BinanceFuturesUsdM}.{nameof(BinanceRestClient)}";
    }

    #endregion
    #region IDisposable

    public void Dispose()
    {
        _sha256?.Dispose();
        _httpClient?.Dispose();
    }

    #endregion
    #region Public methods

    /// <summary>
    /// The method is not async, so a null command throws at the call instead of faulting the
    /// returned task.
    /// </summary>
    public Task<BaseResponse> SendCommand(BaseCommand command, ApiTypes apiType)
    {
        if (command == null)
            throw new ArgumentNullException(nameof(command));

        // GetServerTime bypasses the error mapping of SendBaseCommandAsync, so its HTTP or parse
        // failures fault the returned task instead of producing an ErrorResponse.
        if (command is GetServerTime getTime)
            return SendGetServerTimeAsync(getTime, apiType);

        return SendBaseCommandAsync(command, apiType);
    }

    #endregion
    #region Private methods

    /// <summary>
    /// Requests the server time three times with a separate HttpClient that has none of the default
    /// headers, and overwrites _timeCorrection on each pass, so only the last measurement is kept.
    /// </summary>
    private async Task<BaseResponse> SendGetServerTimeAsync(GetServerTime command, ApiTypes apiType)
    {
        const int maxCount = 3;

        var client = new HttpClient();
        var uri = BuildUri(command, apiType);
        ServerTime time = null;

        for (var scheduledCall = 0; scheduledCall < maxCount; scheduledCall++)
        {
            var beginDate = DateTime.UtcNow;

            var response = await client.GetStringAsync(uri);

            var endDate = DateTime.UtcNow;

            time = JsonConvert.DeserializeObject<ServerTime>(response);
            var availableDate = time.Time.FromUnixTimestampMs();

            //Из-за округления мс для корректировки вычисляем середину ожидаемого времени.
            var middleDate = endDate.AddTicks(-(endDate - beginDate).Ticks / 2);

            // Example: sent at 10:00:00.000 and received at 10:00:00.100 gives a midpoint of
            // 10:00:00.050; a server time of 10:00:00.250 then gives a correction of +200 ms.
            _timeCorrection = availableDate - middleDate;
        }

        // Data is the ServerTime parsed on the last pass.
        return new GetServerTimeResponse { Data = time };
    }

    /// <summary>
    /// Every exception, including WebException, is logged and turned into an ErrorResponse, so this
    /// task completes normally.
    /// </summary>
    private async Task<BaseResponse> SendBaseCommandAsync(BaseCommand command, ApiTypes apiType)
    {
        try
        {
            var uri = BuildUri(command, apiType);
            this.LogDebug("Http request: {0}.", uri);

            var response = await SendRequestAsync(uri, command.HttpMethod);
            var responseBody = await response.Content.ReadAsStringAsync();

            this.LogDebug("Http response: {0}, {1}.", response.StatusCode, responseBody);

            // HttpClient does not throw on a non-success status; such replies go to the
            // status-code overload, which also reads the error body.
            return response.IsSuccessStatusCode
                ? ConvertToResponse(command, apiType, responseBody)
                : ConvertToResponse(command, apiType, response.StatusCode, response.ReasonPhrase, responseBody);
        }
        catch (WebException e)
        {
            this.LogDebug("Http exception: {0}", e);
            return ConvertToResponse(command, apiType, e);
        }
        catch (Exception e)
        {
            this.LogDebug("Http exception: {0}", e);
            return ConvertToResponse(command, apiType, e);
        }
    }

    /// <summary>
    /// The result is the host, exactly one slash, the command path, then "?" and the arguments only
    /// when they end up non-blank.
    /// </summary>
    private Uri BuildUri(BaseCommand command, ApiTypes apiType)
    {
        var commandUrl = command.GetCommand(apiType);
        var args = command.GetParameters();

        //Построение полного адреса обращения к REST API.
        var builder = new StringBuilder();
        builder.Append(_host);

        if (!_host.EndsWith("/"))
            builder.Append('/');

        builder.Append(commandUrl);

        //Сопровождение каждого запроса требующего подписание своей подписью.
        if (command.UseApiKey)
        {
            var sign = "timestamp=" + GetTimestamp();

            // The timestamp follows any existing parameters, so "symbol=X" becomes
            // "symbol=X&timestamp=T", and a blank parameter string becomes just "timestamp=T".
            args = args.IsNullOrWhiteSpace() ? sign : args + "&" + sign;
            var hexSign = GetHexSignFromHmacSha256(args);

            // The signature is computed over the whole query string built so far, so it is
            // appended last and is not itself part of the signed text.
            args = args + "&signature=" + hexSign;
        }

        //Добавление параметров запроса.
        if (args.IsNullOrWhiteSpace())
            return new Uri(builder.ToString());

        builder.Append('?');
        builder.Append(args);

        return new Uri(builder.ToString());
    }

    /// <summary>
    /// POST and PUT send no body, so every parameter travels in the query string built by BuildUri.
    /// An unknown method throws ArgumentOutOfRangeException, which SendBaseCommandAsync turns into
    /// an "Unknown error" response.
    /// </summary>
    private Task<HttpResponseMessage> SendRequestAsync(Uri uri, HttpMethods httpMethod)
    {
        switch (httpMethod)
        {
            case HttpMethods.Get:
                return _httpClient.GetAsync(uri);

            case HttpMethods.Post:
                return _httpClient.PostAsync(uri, null);

            case HttpMethods.Delete:
                return _httpClient.DeleteAsync(uri);

            case HttpMethods.Put:
                return _httpClient.PutAsync(uri, null);

            default:
                throw new ArgumentOutOfRangeException(nameof(httpMethod), httpMethod, null);
        }
    }

    private string GetHexSignFromHmacSha256(string value)
    {
        // One HMACSHA256 instance is shared by concurrent requests, and hash algorithm instances
        // are not safe for concurrent use, so calls are serialized.
        lock (_sha256)
        {
            return _sha256.ComputeHash(value.ToBytes())
                .ToHexString()
                .ToLowerInvariant();
        }
    }

    /// <summary>
    /// Returns Unix milliseconds of the local UTC time shifted by _timeCorrection, written with
    /// invariant culture.
    /// </summary>
    public string GetTimestamp()
    {
        return (DateTime.UtcNow + _timeCorrection)
            .ToUnixTimestampMs()
            .ToInvariantString();
    }

    #endregion
    #region Private methods

    /// <summary>
    /// The handler decompresses gzip and deflate replies, and the httpAgent argument is sent in the
    /// X-MBX-APIKEY header on every request from this client.
    /// </summary>
    private static HttpClient CreateHttpClient(string httpAgent)
    {
        var client = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
        });

        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
        client.DefaultRequestHeaders.TryAddWithoutValidation("X-MBX-APIKEY", new[] { httpAgent });

        return client;
    }

    private static HMACSHA256 CreateHmacSha256(string key)
    {
        return new HMACSHA256(key.ToBytes());
    }

    /// <summary>
    /// On success the command creates its own response object and names the type its body is parsed
    /// into. A body that fails to parse yields an ErrorResponse carrying the exception and the
    /// command's UserData.
    /// </summary>
    private static BaseResponse ConvertToResponse(BaseCommand command, ApiTypes apiType, string responseBody)
    {
        try
        {
            var response = command.CreateResponse();

            response.ApiType = apiType;
            response.Data = JsonConvert.DeserializeObject(responseBody, response.DataType);
            response.UserData = command.UserData;

            return response;
        }
        catch (Exception e)
        {
            const string message = "Из-за неправильного формата сообщения от Binance, разобрать ({1}) не возможно.";

            return new ErrorResponse
            {
                Message = message,
                Error = e,
                CommandType = command.CommandType,
                Data = command.UserData
            };
        }
    }
    /// <summary>
    /// Tries to read the error body as an ErrorResponse. If parsing throws, or yields null so the
    /// assignments below throw, it falls back to the HTTP status code and reason phrase.
    /// </summary>
    private static ErrorResponse DeserializeErrorResponse(BaseCommand command, ApiTypes apiType, HttpStatusCode statusCode, string statusMessage, string responseBody)
    {
        try
        {
            var response = JsonConvert.DeserializeObject<ErrorResponse>(responseBody);

            response.ApiType = apiType;
            response.Data = command.UserData;
            response.CommandType = command.CommandType;

            return response;
        }
        catch (Exception e)
        {
            return new ErrorResponse
            {
                ApiType = apiType,
                Code = (int) statusCode,
                Message = statusMessage,
                Data = command.UserData,
                CommandType = command.CommandType,
                Error = e
            };
        }
    }
    /// <summary>
    /// Codes 418 and 429 get fixed resource messages with no body parsing and no exception; every
    /// other code goes to DeserializeErrorResponse. The null argument selects the overload that
    /// takes an int and an Exception.
    /// </summary>
    private static ErrorResponse ConvertToResponse(BaseCommand command, ApiTypes apiType, HttpStatusCode statusCode, string statusMessage, string responseBody)
    {
        var code = (int) statusCode;

        if (code == 418)
            return ConvertToResponse(command, apiType, code, ResourceStrings.GetString(-1823748301), null);

        if (code == 429)
            return ConvertToResponse(command, apiType, code, ResourceStrings.GetString(-1823748152), null);

        return DeserializeErrorResponse(command, apiType, statusCode, statusMessage, responseBody);
    }
    private static ErrorResponse ConvertToResponse(BaseCommand command, ApiTypes apiType, WebException exception)
    {
        try
        {
            // If the exception has no response, the cast gives null and the next line throws,
            // which lands in the catch with code 0 and that exception's message.
            var websiteResponses = (HttpWebResponse) exception.Response;
            using var response = websiteResponses.GetResponseStream();

            if (response == null)
                return ConvertToResponse(command, apiType, (int) websiteResponses.StatusCode, "The response stream is empty.", exception);

            using var reader = new StreamReader(response);

            var clarification = reader.ReadToEnd();
            // The body is parsed through the status-code path with an empty status message, and
            // the original WebException is attached afterwards.
            var errorResponse = ConvertToResponse(command, apiType, websiteResponses.StatusCode, string.Empty, clarification);

            errorResponse.Error = exception;

            return errorResponse;
        }
        catch (Exception e)
        {
            return ConvertToResponse(command, apiType, 0, e.Message, exception);
        }
    }
    /// <summary>
    /// Code 0 marks failures that carry no HTTP status.
    /// </summary>
    private static ErrorResponse ConvertToResponse(BaseCommand command, ApiTypes apiType, Exception exception)
    {
        return ConvertToResponse(command, apiType, 0, "Unknown error", exception);
    }
    /// <summary>
    /// Builds the ErrorResponse for every error path that already has a code and a message.
    /// </summary>
    private static ErrorResponse ConvertToResponse(BaseCommand command, ApiTypes apiType, int statusCode, string statusMessage, Exception exception)
    {
        return new ErrorResponse
        {
            ApiType = apiType,
            Code = statusCode,
            Message = statusMessage,
            Data = command.UserData,
            CommandType = command.CommandType,
            Error = exception
        };
    }

    #endregion
}
