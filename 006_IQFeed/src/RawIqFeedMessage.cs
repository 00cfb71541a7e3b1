/*
 * Message that pairs a message type with a raw text body and prints both as "type,text".
 */
using System;
using BRARIVIA.IQFeed;

internal sealed class RawIqFeedMessage : IqFeedMessage
{
    private string _rawText;

    public RawIqFeedMessage(IqFeedMessageTypes messageType, string errorText)
    {
        if (errorText == null)
            throw new ArgumentNullException("errorText");

        MessageType = messageType;

        // A null body is rejected above, so GetRawText returns non-null until SetRawText replaces
        // it.
        SetRawText(errorText);
    }

    public string GetRawText() => _rawText;

    public void SetRawText(string value) => _rawText = value;

    public override string ToString()
    {
        return $"{MessageType},{GetRawText()}";
    }
}
