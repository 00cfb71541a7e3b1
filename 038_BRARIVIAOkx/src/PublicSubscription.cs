/*
 * One recorded public subscription: the instrument id and channel name taken from a
 * WsInstrumentSubscription.
 */
namespace BRARIVIA.Okx
{
    public class PublicSubscription
    {
        public string SecurityId { get; set; }
        
        public string Type { get; set; }
    }
}
