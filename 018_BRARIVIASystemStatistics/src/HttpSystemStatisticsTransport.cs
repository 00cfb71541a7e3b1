/*
 * Sends batches of statistic items to one fixed URI as a single HTTP POST. TrySend serializes the
 * items, builds the request through CreateRequest, writes the body and reports success only for a
 * 2xx status. CreateRequest applies the optional proxy and an authorization header built from
 * UserName and Password. Any exception while serializing, sending or reading the response is
 * logged and turned into false; only a null item sequence throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mime;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using Utils.Common.SystemStatistics;

namespace BRARIVIA.SystemStatistics;

/// <summary>
/// The constructor reads this GUID through GetType().GUID and uses it as LoggerId.
/// </summary>
[System.Runtime.InteropServices.Guid("05698125-8E5A-42E4-89AA-3C7F33E1806A")]
public class HttpSystemStatisticsTransport : BaseLoggerSource, ISystemStatisticsTransport
{
    private readonly ISerializer _serializer;

    private readonly Uri _uri;

    private IWebProxy? _proxy;

    /// <summary>
    /// Proxy is applied only when this flag is true; setting Proxy alone does not change requests.
    /// </summary>
    private bool _useProxy = false;

    private string? _userName;

    private string? _password;


    public HttpSystemStatisticsTransport(ISerializer serializer, Uri uri)
    {
        if (serializer is null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        if (uri is null)
        {
            throw new ArgumentNullException(nameof(uri));
        }

        LoggerId = this.GetType().GUID;
        LoggerName = "BRARIVIA System Statistics HTTP Trace";

        this._serializer = serializer;
        this._uri = uri;
    }

    public IWebProxy? Proxy
    {
        get => _proxy;
        set => _proxy = value;
    }

    public bool UseProxy
    {
        get => _useProxy;
        set => _useProxy = value;
    }

    public string? UserName
    {
        get => _userName;
        set => _userName = value;
    }

    public string? Password
    {
        get => _password;
        set => _password = value;
    }

    private string? GetCredentialsHeader()
    {
        // Both values must be non-blank; otherwise no header value is produced. Example: user "a"
        // and password "b" give "a:b", which is converted to bytes, Base64-encoded and prefixed
        // with "Basic ".
        if (UserName.IsNullOrWhiteSpace() || Password.IsNullOrWhiteSpace())
        {
            return null;
        }

        string value = UserName + ":" + Password;
        string credentials = value.ToBytes().ToBase64();
        string credentialsHeader = "Basic " + credentials;
        return credentialsHeader;
    }

    private byte[] SerializeRequest(SystemStatisticItem[] items)
    {
        byte[] bytes = _serializer.Serialize(items);
        return bytes;
    }

    private WebRequest CreateRequest()
    {
        WebRequest request = WebRequest.Create(_uri);
        request.Method = "POST";
        request.ContentType = MediaTypeNames.Application.Json;

        if (UseProxy)
        {
            request.Proxy = Proxy;
        }

        request.UseDefaultCredentials = true;

        string? credentialsHeader = GetCredentialsHeader();
        request.Headers.Add(HttpRequestHeader.Authorization, credentialsHeader);
        return request;
    }


    public bool TrySend(IEnumerable<SystemStatisticItem> items)
    {
        if (items is null)
        {
            throw new ArgumentNullException(nameof(items));
        }

        Stream? stream = null;

        try
        {
            byte[] body = SerializeRequest(items.CastToArray());

            WebRequest request = CreateRequest();
            request.ContentLength = body.LongLength;

            Stream requestStream = request.GetRequestStream();
            stream = requestStream;

            stream.Write(body, 0, body.Length);

            using HttpWebResponse? response = (HttpWebResponse?)request.GetResponse();
            int status = (int)response.StatusCode;
            // Example: 204 counts as success, while 302 returns false; error statuses such as 404
            // usually surface as WebException from GetResponse and end in the catch block instead.
            bool success = status is >= 200 and < 300;
            return success;
        }
        catch (Exception ex)
        {
            this.LogError("Не удалось отправить статистику!", ex, false);
            return false;
        }
        finally
        {
            // Disposing in finally closes the request stream on exception paths as well as after a
            // normal return.
            stream?.Dispose();
        }
    }
}
