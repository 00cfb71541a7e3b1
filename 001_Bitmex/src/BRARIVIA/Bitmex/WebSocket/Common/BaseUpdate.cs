/*
 * WebSocket table updates: the table name and the action taken, with the generic form adding the
 * rows of the "data" array typed as TData.
 */
using Newtonsoft.Json;

using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.WebSocket.Common;

internal abstract class BaseUpdate : BaseResponse
{
    protected BaseUpdate(MessageChannelTypes channelType) : base(channelType) { }
    [JsonProperty("table", NullValueHandling = NullValueHandling.Ignore)]
    public string Table { get; set; }
    [JsonProperty("action", NullValueHandling = NullValueHandling.Ignore)]
    public OperationActions Action { get; set; }
}

/// <summary>
/// A missing data field leaves Data null rather than empty.
/// </summary>
abstract class BaseUpdate<TData> : BaseUpdate
{
    protected BaseUpdate(MessageChannelTypes channelType) : base(channelType) { }
    [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
    public TData[] Data { get; set; }
}
