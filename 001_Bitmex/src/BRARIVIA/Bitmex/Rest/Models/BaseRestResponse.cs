/*
 * Base for REST replies: holds the raw JSON, an error text whose absence marks success, and caller
 * data; the generic form parses ResponseRaw into TResult on first read of Result.
 */
using Newtonsoft.Json;

using BRARIVIA.Bitmex.SystemMessages;

using Utils.Common;

namespace BRARIVIA.Bitmex.Rest.Models;

abstract class BaseRestResponse : BaseResponse
{
    protected BaseRestResponse(MessageChannelTypes channelType) : base(channelType) { }
    public bool RequestSuccess => ErrorMessage.IsNullOrEmpty();
    public string ErrorMessage { get; set; }

    public string ResponseRaw { get; set; }

    public object UserData { get; set; }
}

abstract class BaseRestResponse<TResult> : BaseRestResponse
where TResult : class
{
    protected BaseRestResponse(MessageChannelTypes channelType) : base(channelType) { }
    private volatile TResult _result;
    public TResult Result
    {
        get
        {
            if (ResponseRaw.IsNullOrEmpty())
                return null;

            // Cached after the first parse, so later changes to ResponseRaw are not seen; two
            // threads reading at once may both parse.
            return _result ?? (_result = CreateResult(ResponseRaw));
        }
    }

    internal virtual TResult CreateResult(string rawJson) => JsonConvert.DeserializeObject<TResult>(rawJson);
}
