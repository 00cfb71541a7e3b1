/*
 * Abstract request base carrying a client identity and request id; subclasses supply EntityType.
 */
using OBVENO.DataFeedsCore;

namespace OBVENO.FixServer
{
    public abstract class FixBaseRequest : IEntity
    {
        public abstract EntityType EntityType { get; }
        public ClientId Client { get; set; }

        public string RequestId { get; set; }
    }
}
