/*
 * Common shape for subscription arguments, exposing the channel name.
 */
namespace BRARIVIA.Okx.WsMessages;

public interface IWsRequest
{
    string Channel { get; set; }
}
