/*
 * Base for parsed messages that remembers which channel type produced the message. The type is
 * fixed at construction, and ToString renders the whole object as JSON.
 */
namespace BRARIVIA.Bitfinex.SystemMessages
{
    using Newtonsoft.Json;

    public class BaseResponse
    {
        private readonly MessageChannelTypes channelType;

        protected BaseResponse(MessageChannelTypes channelType)
        {
            this.channelType = channelType;
        }

        public MessageChannelTypes ChannelType { get => this.channelType; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
