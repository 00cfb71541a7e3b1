/*
 * Base for response messages, recording the channel they travel on and an API type.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Binance.SystemMessages
{
    public class BaseResponse
    {
        protected BaseResponse(MessageChannelTypes channelType)
        {
            ChannelType = channelType;
        }

        public MessageChannelTypes ChannelType { get; protected set; }

        public ApiTypes ApiType { get; set; }

        public override string ToString()
        {
            // Serializes the runtime object, so subclass properties also appear in the JSON.
            return JsonConvert.SerializeObject(this);
        }
    }
}
