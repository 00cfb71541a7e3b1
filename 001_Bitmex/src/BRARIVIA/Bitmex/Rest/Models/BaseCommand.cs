/*
 * Describes one REST request: name, API version, HTTP method, whether the API key is needed, and a
 * factory for its typed reply. Subclasses fill Parameters, and RequestParameters turns them into a
 * URL-encoded query string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;

using Newtonsoft.Json;

using BRARIVIA.Bitmex.Rest.Enums;

using Utils.Common;

namespace BRARIVIA.Bitmex.Rest.Models;

abstract class BaseCommand
{
    /// <summary>
    /// Keys are query names; a null value means unset and is left out of RequestParameters.
    /// </summary>
    protected readonly Dictionary<string, string> Parameters = new();

    private readonly Type responseType;
    private readonly Func<BaseRestResponse> responseCreator;
    private object userState;
    private readonly string commandName;
    private readonly ApiVersions apiVersion;
    private readonly HttpMethod httpMethod;
    private readonly bool useApiKey;

    protected BaseCommand(
        string commandName,
        ApiVersions apiVersion,
        HttpMethod httpMethod,
        Type responseType,
        Func<BaseRestResponse> creator,
        bool useApiKey = false)
    {
        this.commandName = commandName;
        this.apiVersion = apiVersion;
        this.httpMethod = httpMethod;
        this.responseType = responseType;
        this.useApiKey = useApiKey;
        responseCreator = creator;
    }

    [JsonIgnore]
    public Type ResponseType => responseType;

    [JsonIgnore]
    public Func<BaseRestResponse> ResponseCreator => responseCreator;

    [JsonIgnore]
    public object UserData { get => userState; set => userState = value; }

    [JsonIgnore]
    public string CommandName => commandName;

    [JsonIgnore]
    public ApiVersions ApiVersion => apiVersion;

    [JsonIgnore]
    public HttpMethod HttpMethod => httpMethod;

    [JsonIgnore]
    public bool UseApiKey => useApiKey;

    /// <summary>
    /// Setting null stores a null entry, which drops "start" from the query; reading needs the key
    /// present, as the dictionary indexer throws otherwise.
    /// </summary>
    [JsonIgnore]
    public int? RetriveStart { get => Parameters["start"].ToInt32(); set => Parameters["start"] = value?.ToInvariantString(); }

    [JsonIgnore]
    public int? RetriveCount { get => Parameters["count"].ToInt32(); set => Parameters["count"] = value?.ToInvariantString(); }

    /// <summary>
    /// Stored as "True" or "False"; a value that doesn't parse as a bool reads back as null.
    /// </summary>
    [JsonIgnore]
    public bool? Reverse { get => bool.TryParse(Parameters["reverse"], out var reverse) ? reverse : null; set => Parameters["reverse"] = value?.ToString(CultureInfo.InvariantCulture); }

    /// <summary>
    /// Example: start=10, count=null, reverse=True gives start=10&amp;reverse=True.
    /// </summary>
    [JsonIgnore]
    public string RequestParameters => Parameters.Where(kvp => kvp.Value != null).Select(kvp => kvp.Key + "=" + WebUtility.UrlEncode(kvp.Value.ToString())).Join("&");
}

/// <summary>
/// Passes typeof(TResponse) and a parameterless-constructor factory to the base, so a command names
/// its reply type once.
/// </summary>
abstract class BaseCommand<TResponse>(string commandName, ApiVersions apiVersion, HttpMethod httpMethod, bool useApiKey = false)
    : BaseCommand(commandName, apiVersion, httpMethod, typeof(TResponse), () => new TResponse(), useApiKey)
where TResponse : BaseRestResponse, new()
{ }
