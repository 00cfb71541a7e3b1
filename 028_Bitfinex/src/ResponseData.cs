/*
 * Base for REST responses. It passes MessageChannelTypes.Rest to its base and holds an error
 * message, a JSON payload and an untyped raw object, each behind a get/set pair. IsErrorEmpty is
 * true when the error message is null or empty.
 */
using Utils.Common;

internal class ResponseData : BRARIVIA.Bitfinex.SystemMessages.BaseResponse
{
    public ResponseData() : base(BRARIVIA.Bitfinex.SystemMessages.MessageChannelTypes.Rest)
    {
    }

    private string _message;

    private string _additionalInformation;

    private object _details;

    public bool IsErrorEmpty()
    {
        return StringExtensions.IsNullOrEmpty(GetErrorMessage());
    }

    public string GetErrorMessage()
    {
        return _message;
    }

    public void SetErrorMessage(string message)
    {
        _message = message;
    }

    public string GetJsonPayload()
    {
        return _additionalInformation;
    }

    public void SetJsonPayload(string json)
    {
        _additionalInformation = json;
    }

    public object GetRawData()
    {
        return _details;
    }

    public void SetRawData(object data)
    {
        _details = data;
    }
}
