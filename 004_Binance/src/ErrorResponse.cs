/*
 * Error-tagged response whose Code and Message come from the JSON fields code and msg. Data,
 * CommandType and Error are skipped by Json.NET and can only be set in code.
 */
using System;

using Newtonsoft.Json;

using BRARIVIA.Binance.Rest.Common;
using BRARIVIA.Binance.SystemMessages;

internal sealed class ErrorResponse : BaseResponse
{
    public ErrorResponse() : base(MessageChannelTypes.Error) { }

    /// <summary>
    /// With NullValueHandling.Ignore, a JSON null for code leaves Code at 0.
    /// </summary>
    [JsonProperty(PropertyName = "code", NullValueHandling = NullValueHandling.Ignore)]
    public int Code { get; set; }

    [JsonProperty(PropertyName = "msg", NullValueHandling = NullValueHandling.Ignore)]
    public string Message { get; set; }

    [JsonIgnore]
    public object Data { get; set; }

    [JsonIgnore]
    public CommandType CommandType { get; set; }

    [JsonIgnore]
    public Exception Error { get; set; }
}
